using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using FENLEDEX.Library.Layout.Information;
using FENLEDEX.Library.Layout.Layouter;
using FENLEDEX.Library.Log;
using FENLEDEX.Library.PrintCapabilities;

namespace FENLEDEX.Library.Layout
{
	/// <summary>
	/// レイアウトの、１ページに対応するクラス。
	/// レイアウトを、どんな画像が、どんな配置で行うかを保持する
	/// </summary>
	public class LayoutPage
	{
		/// <summary>
		/// 描画情報
		/// </summary>
		public LayoutMap LayoutMap { get; private set; }

		/// <summary>
		/// 画像情報リスト
		/// </summary>
		public IList<ImageForm> ImageForms { get; set; }

		/// <summary>
		/// コンストラクタ
		/// </summary>
		/// <param name="layoutMap">描画情報</param>
		/// <param name="imageForms">画像情報リスト</param>
		public LayoutPage(LayoutMap layoutMap, IList<ImageForm> imageForms)
		{
			LayoutMap = layoutMap;
			ImageForms = imageForms;
		}

		/// <summary>
		/// デストラクタ
		/// </summary>
		~LayoutPage()
		{
			Log.DebugLog.Info(this, "~LayoutPage()");
		}

		/// <summary>
		/// 画像有効がfalseのものがあるかどうかを取得する。
		/// </summary>
		public bool HasBlank()
		{
			// True when any frame holds the empty-frame template, in which case the page has a
			// frame without a photo.
			return ImageForms.Any(f => f.IsValid == false);
		}

		/// <summary>
		/// ユーザが調整した行列をリセットして、初期状態に戻す。自由移動、回転、向きも初期状態に戻す。
		/// </summary>
		public void ResetImageFormsMatrix()
		{
			foreach (ImageForm imageForm in this.ImageForms)
			{
				imageForm.ResetMatrix();
			}
		}

		/// <summary>
		/// 色補正値をリセットして、初期状態に戻す。
		/// </summary>
		public void ResetImageFormsColorAdjust()
		{
			foreach (ImageForm imageForm in this.ImageForms)
			{
				imageForm.ResetColorAdjust();
			}
		}
	}

	/// <summary>
	/// 印刷面の情報。
	/// ページの中の、どこに、どんな画像が、何枚、どんな縁で乗っているか、を保持する
	/// </summary>
	public class LayoutMap
	{
		/// <summary>
		/// プリント用紙のサイズを取得、設定する。
		/// </summary>
		public SizeF PaperSize { get; set; }

		/// <summary>
		/// プリントを行うことができる領域を取得、設定する。基本的にはほとんどborderlessRect
		/// </summary>
		public RectangleF PrintingRect { get; set; }

		/// <summary>
		/// イメージ情報を保存するときに切り取る範囲を取得、設定する。
		/// </summary>
		public RectangleF SaveClipRect { get; set; }

		/// <summary>
		/// 画像情報を描画する場合の、クリッピング領域。最小はPrintingRect。
		/// </summary>
		public RectangleF DecorationClipRect { get; set; }

		/// <summary>
		/// レイアウト範囲情報のリスト
		/// </summary>
		public IReadOnlyList<LayoutImageSection> ImageSections { get; set; }

		/// <summary>
		/// プリントページのドット埋め情報を取得、設定する。
		/// </summary>
		public DotInfo DotInfo { get; set; }

		/// <summary>
		/// レイアウトを行う前に、他の情報よりも先に描画する情報を取得、設定する。
		/// </summary>
		public OptionalDrawInfo[] PreDrawInfo { get; set; }

		/// <summary>
		/// レイアウトを行った後に、他の情報よりも後に描画する情報を取得、設定する
		/// </summary>
		public OptionalDrawInfo[] PostDrawInfo { get; set; }

		public Color BorderColor { get; set; }

		public ImageFilter.ImageFilter FilterType { get; set; }

		/// <summary>
		/// The largest ImageIndex and not the number of sections; it throws when ImageSections is
		/// empty and fails when it is null.
		/// </summary>
		public int LayoutableImageCount { get { return ImageSections.Max(a => a.ImageIndex); } }

		/// <summary>
		/// コンストラクタ
		/// </summary>
		public LayoutMap() { }

		/// <summary>
		/// プロパティを元のプロパティと同じ値に設定する、新しいインスタンスを初期化します。
		/// </summary>
		/// <param name="source"></param>
		public LayoutMap(LayoutMap source)
		{
			// ImageSections and the draw arrays are shared with the source.
			this.PaperSize = source.PaperSize;
			this.PrintingRect = source.PrintingRect;
			this.SaveClipRect = source.SaveClipRect;
			this.DecorationClipRect = source.DecorationClipRect;
			this.ImageSections = source.ImageSections;
			this.DotInfo = source.DotInfo;
			this.PreDrawInfo = source.PreDrawInfo;
			this.PostDrawInfo = source.PostDrawInfo;
			this.BorderColor = source.BorderColor;
			this.FilterType = source.FilterType;
		}

		/// <summary>
		/// 指定の塗りつぶし色を取得する
		/// </summary>
		/// <param name="colorType">塗りつぶし色指定</param>
		/// <returns>塗りつぶし色</returns>
		public Color GetColor(FillColorType colorType)
		{
			var color = Color.White;
			switch (colorType)
			{
				// Any other fill type falls back to white.
				case FillColorType.Border: color = BorderColor; break; // 縁色
				case FillColorType.Dot: color = FillColorUtils.DotColor; break; // ドット埋め色
			}

			return color;
		}

		/// <summary>
		/// 指定の印刷領域を取得する
		/// </summary>
		/// <returns>画像インデックスと印刷領域</returns>
		public IEnumerable<(int imageIndex, RectangleF imageRect)> GetDisplayImageRect()
		{
			var displayImageRectList = new List<(int, RectangleF)>();

			foreach (var layoutImage in ImageSections)
			{
				RectangleF maskRect;
				// When the mask covers the whole clip area the clip is used as it is; otherwise
				// only their overlap is shown, which can be empty.
				if (layoutImage.MaskRect.Contains(layoutImage.ClipRect))
				{
					maskRect = layoutImage.ClipRect;
				}
				else
				{
					maskRect = layoutImage.MaskRect;
					maskRect.Intersect(layoutImage.ClipRect);
				}

				(int imageIndex, RectangleF imageRect) displayImageRect = default;
				displayImageRect.imageIndex = layoutImage.ImageIndex;
				displayImageRect.imageRect.Width = maskRect.Width;
				displayImageRect.imageRect.Height = maskRect.Height;
				displayImageRect.imageRect.X = maskRect.X;
				displayImageRect.imageRect.Y = maskRect.Y;

				displayImageRectList.Add(displayImageRect);
			}
			return displayImageRectList;
		}
	}

	/// <summary>
	/// レイアウトの範囲のクラス
	/// </summary>
	public class LayoutImageSection
	{
		/// <summary>
		/// 元となる画像のインデックス
		/// </summary>
		public int ImageIndex { get; set; }
	
		/// <summary>
		/// 描画範囲（必ずしもクリッピングの範囲にはならない）
		/// </summary>
		public RectangleF DrawRect { get; set; }

		/// <summary>
		/// トリミング範囲
		/// </summary>
		public RectangleF TrimRect { get; set; }

		/// <summary>
		/// クリッピング範囲（必ずしも描画範囲にはならない）
		/// </summary>
		public RectangleF ClipRect { get; set; }

		/// <summary>
		/// ドット塗りつぶし範囲
		/// </summary>
		public RectangleF MaskRect { get; set; }

		/// <summary>
		/// 「空き枠候補写真」が張られてしまった場合の、表示矩形
		/// </summary>
		public RectangleF BlankFrameRect { get; set; }
	}
}
