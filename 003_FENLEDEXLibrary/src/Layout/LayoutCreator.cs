/*
 * Builds the data needed to show or print one page of a photo layout: a LayoutMap with the page
 * geometry and frame rectangles, plus one ImageForm with its transform matrices for each distinct
 * image. Initialize must succeed first. It validates the layout and paper types, drops trailing
 * null or empty-frame entries from the image list, and for shuffle-category layouts creates one
 * CollageLayouter that is reused until Refresh reshuffles it. Every other layout gets a new
 * FixedLayouter on each call, built from the attribute values. Calls that take attributes also
 * require the attributes' LayoutType and PaperType text to match the values given to Initialize.
 * CreateLayoutPage runs GetLayouts, GetLayoutMap and GetImageForms in that order.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using FENLEDEX.Library.Common;
using FENLEDEX.Library.ColorAdjust;
using FENLEDEX.Library.ImageFilter;
using FENLEDEX.Library.Layout.Layouter;
using FENLEDEX.Library.Layout.Information;
using FENLEDEX.Library.Log;
using static FENLEDEX.Library.Constants.PrinterTypeConstans;
using FENLEDEX.Library.PrintCapabilities;

namespace FENLEDEX.Library.Layout
{
	/// <summary>
	/// レイアウトページを生成するクラス。
	/// 
	/// LayoutCreator layoutCreator = new LayoutCreator();
	/// layoutCreator.Initialize(<レイアウトタイプ>, <用紙タイプ>, <画像リスト>, <空き枠候補画像>);
	/// 
	/// // プレビュー
	/// ・レイアウトの印刷ページ数
	///   int count = layoutCreator.GetPageCount();
	/// ・指定したページの、レイアウトの表示情報
	///   LayoutPage layoutPage = layoutCreator.CreateLayoutPage(<ページ番号(0～), ...>);
	/// ・シャッフルタイプレイアウトの画像配置を決めなおす
	///   Refresh();
	/// 
	/// // 印刷
	/// ・指定したページの、レイアウトの表示情報
	///   LayoutPage layoutPage = layoutCreator.CreateLayoutPage(<ページ番号(0～), ...);
	/// 
	/// </summary>
	public class LayoutCreator
	{
		/// <summary>
		/// None means "not initialized"; ThrowIfInvalid tests this field and _paperType to reject
		/// calls made before Initialize, or after it failed.
		/// </summary>
		private LayoutType _layoutType = LayoutType.None;
		private PaperType _paperType = PaperType.None;
		private IList<IBaseImage> _baseImages = null;
		/// <summary>
		/// Frames whose image has this template's Id are treated as empty: they are trimmed from
		/// the list tail and get IsValid false in ConvertToImageForm.
		/// </summary>
		private IBaseImage _emptyImageTemplate = null;
		/// <summary>
		/// Non-null only for shuffle-category layouts, and IsShuffleLayout is defined by that. The
		/// same instance is returned by GetLayouter on every call, so a shuffled arrangement stays
		/// fixed until Refresh.
		/// </summary>
		private ILayouter _layouterForShuffle = null;
		/// <summary>
		/// Counts Refresh calls since the last successful Initialize; it is reset to 0 there and on
		/// failure.
		/// </summary>
		private uint _refreshCounter = 0;

		/// <summary>
		/// 初期化
		/// </summary>
		/// <param name="layoutType">レイアウトタイプ</param>
		/// <param name="paperType">用紙タイプ</param>
		/// <param name="baseImages">画像リスト</param>
		/// <param name="emptyImageTemplate">空き枠候補画像</param>
		public void Initialize(LayoutType layoutType, PaperType paperType, IEnumerable<IBaseImage> baseImages, IBaseImage emptyImageTemplate = null)
		{
			try
			{
				DebugLog.Start(this);

				if (layoutType == LayoutType.None) throw new ArgumentException(string.Format("{0} is invalid.", layoutType));
				if (paperType == PaperType.None) throw new ArgumentException(string.Format("{0} is invalid.", paperType));
				if (baseImages == null) throw new ArgumentNullException("baseImages");

				_layoutType = layoutType;
				_paperType = paperType;
				_emptyImageTemplate = emptyImageTemplate;
				// ToList builds a new list, so the tail trimming below does not alter the caller's
				// sequence.
				_baseImages = baseImages.ToList();

				if (_emptyImageTemplate != null)
				{
					// 画像リストの終端から、空き枠候補画像(id付き)を除いていくことを試みる
					for (int index = _baseImages.Count - 1; index >= 0; index--)
					{
						// Only the trailing run is removed. For example, [A, empty, B, empty,
						// null] becomes [A, empty, B]; the inner empty entry stays because the
						// loop stops at B.
						if (_baseImages[index] == null || _baseImages[index].Id == _emptyImageTemplate.Id)
						{
							_baseImages.RemoveAt(index);
						}
						else
						{
							break;
						}
					}
				}

				// This check runs after trimming, so a list made only of nulls or empty-template
				// entries fails here.
				if (_baseImages.Count == 0) throw new ArgumentException(string.Format("{0} is empty.", _baseImages));

				_refreshCounter = 0;

				// The collage layouter is sized from the paper rectangle of _paperType and
				// receives the trimmed list once; later pages come from this same state.
				if (_layoutType.ToLayoutCategory() == LayoutCategory.Shuffle)
				{
					// シャッフル系レイアウト
					var paperInfo = PaperInfoGetterService.Instance.Get(_paperType);
					_layouterForShuffle = new CollageLayouter(_layoutType, paperInfo.PaperRect.Width, paperInfo.PaperRect.Height);
					_layouterForShuffle.SetImageList(_baseImages);
				}
				else
				{
					_layouterForShuffle = null;
				}
			}
			catch (Exception ex)
			{
				DebugLog.Error(this, ex);

				// 初期化失敗
				_layoutType = LayoutType.None;
				_paperType = PaperType.None;
				_baseImages = null;
				_layouterForShuffle = null;
				_refreshCounter = 0;

				throw;
			}
			finally
			{
				DebugLog.End(this);
			}
		}

		/// <summary>
		/// 印刷ページ数を取得する。
		/// </summary>
		/// <returns>印刷ページ数</returns>
		public int GetPageCount()
		{
			int pageCount = 0;
			try
			{
				DebugLog.Start(this);

				// Called without attributes, so GetLayouter uses Crop fitting and the square or
				// non-square border defaults; the count can differ from one computed with real
				// attributes.
				ThrowIfInvalid();

				pageCount = GetLayouter().GetPageCount();
			}
			catch (Exception ex)
			{
				DebugLog.Error(this, ex);
				throw;
			}
			finally
			{
				DebugLog.End(this);
			}

			return pageCount;
		}

		public LayoutType GetLayoutType()
		{
			return _layoutType;
		}

		public PaperType GetPaperType()
		{
			return _paperType;
		}

		/// <summary>
		/// レイアウトページを生成する。
		/// </summary>
		/// <param name="pageIndex">ページ番号(0～)</param>
		/// <param name="attributes">印刷属性</param>
		/// <returns>レイアウトページ</returns>
		public LayoutPage CreateLayoutPage(int pageIndex, IReadOnlyDictionary<AttributeKey, string> attributes)
		{
			LayoutPage layoutPage = null;
			try
			{
				DebugLog.Start(this);

				// Null must be rejected here, because ThrowIfInvalid skips its attribute checks
				// when given null.
				if (attributes == null) throw new ArgumentNullException("attributes");

				ThrowIfInvalid(attributes);

				// GetLayouts gives the placements that drive the image forms. GetLayoutMap uses
				// them only for shuffle layouts; fixed layouts take their frames from the layout
				// info.
				var layouts = GetLayouts(pageIndex, attributes);
				var layoutMap = GetLayoutMap(attributes, layouts);
				var imageForms = GetImageForms(layouts);

				layoutPage = new LayoutPage(layoutMap, imageForms);
			}
			catch (Exception ex)
			{
				DebugLog.Error(this, ex);
				throw;
			}
			finally
			{
				DebugLog.End(this);
			}

			return layoutPage;
		}


		/// <summary>
		/// 指定されたページのレイアウト配置情報を取得する
		/// </summary>
		/// <param name="pageIndex">ページ番号</param>
		/// <param name="attributes">レイアウト属性</param>
		/// <returns>指定されたページのレイアウト配置情報</returns>
		private ICollection<ImageLayoutData> GetLayouts(int pageIndex, IReadOnlyDictionary<AttributeKey, string> attributes)
		{
			var layouter = GetLayouter(attributes);
			// The range is checked against the page count of the layouter built from these
			// attributes, not the default one used by GetPageCount.
			if (pageIndex < 0 || pageIndex >= layouter.GetPageCount()) throw new ArgumentOutOfRangeException("pageIndex");

			var isLandscape = false;
			// Orientation is read only for shuffle layouts; Enum.Parse throws ArgumentException if
			// the value is not a LayoutOrientation name.
			if (IsShuffleLayout && attributes.ContainsKey(AttributeKey.LayoutOrientation))
			{
				// シャレットの縦横設定取得
				isLandscape = (LayoutOrientation)Enum.Parse(typeof(LayoutOrientation), attributes[AttributeKey.LayoutOrientation]) == LayoutOrientation.Landscape;
			}

			// 画像配置情報取得
			return layouter.GetPageImageLayoutData(pageIndex, isLandscape);
		}

		/// <summary>
		/// 枠内に再配置を伴う属性以外の印刷属性が変更になった場合に、印刷属性を反映する
		/// </summary>
		/// <param name="layoutPage">レイアウトページの表示情報</param>
		/// <param name="attributes">印刷属性</param>
		public void UpdateLayoutPageNonRelocateAttributes(LayoutPage layoutPage, IReadOnlyDictionary<AttributeKey, string> attributes)
		{
			try
			{
				if (attributes == null) throw new ArgumentNullException("attributes");
				ThrowIfInvalid(attributes);

				// Only the border colour and filter are replaced on the given page; its sections
				// and image forms stay as they are. A null layoutPage throws at the next line.
				var printAttributes = new PrintAttributes(attributes, PrinterType.Unknown);
				layoutPage.LayoutMap.BorderColor = printAttributes.BorderColor.ToColor();
				layoutPage.LayoutMap.FilterType = ConvertToImageFilter(printAttributes.FilterType);
			}
			catch (Exception ex)
			{
				DebugLog.Error(this, ex);
				throw;
			}
		}

		/// <summary>
		/// 既定状態の画像行列を取得する
		/// </summary>
		/// <param name="pageIndex">ページ番号</param>
		/// <param name="attributes">印刷属性</param>
		/// <param name="imageFormIndex">画像インデックス</param>
		/// <returns>既定状態の画像行列</returns>
		public AffineMatrix GetDefaultImageMatrix(int pageIndex, IReadOnlyDictionary<AttributeKey, string> attributes, int imageFormIndex)
		{
			AffineMatrix matrix = null;
			try
			{
				DebugLog.Start(this);

				ThrowIfInvalid(attributes);

				// Rebuilds the whole page and returns that page's Matrix for the form.
				// imageFormIndex counts distinct images in first-appearance order, not frames; an
				// index out of range throws ArgumentOutOfRangeException.
				matrix = CreateLayoutPage(pageIndex, attributes).ImageForms[imageFormIndex].Matrix;
			}
			catch (Exception ex)
			{
				DebugLog.Error(this, ex);
				throw;
			}
			finally
			{
				DebugLog.End(this);
			}

			return matrix;
		}

		/// <summary>
		/// 【シャッフルタイプ】Layout再配置(擬似)を行う
		///  レイアウトの再配置を行いたいときに呼んでください
		/// </summary>
		public void Refresh()
		{
			try
			{
				DebugLog.Start(this);

				ThrowIfInvalid();

				// For fixed layouts nothing is re-laid out; only the counter changes.
				if (IsShuffleLayout)
				{
					((_layouterForShuffle as CollageLayouter)).ShuffleLayout();
				}

				_refreshCounter++;
			}
			catch (Exception ex)
			{
				DebugLog.Error(this, ex);
				throw;
			}
			finally
			{
				DebugLog.End(this);
			}
		}

		/// <summary>
		/// １ページを、指定された画像を使って、埋めるのに何枚必要か求める
		/// シャッフル系プリントと、リピート系プリントは-1を返す
		/// </summary>
		/// <param name="attributes">プリント属性</param>
		/// <param name="PhotoCount">画像数</param>
		/// <returns>必要画像数</returns>
		public static int GetFillAllPageImageCount(IReadOnlyDictionary<AttributeKey, string> attributes, int PhotoCount)
		{
			// Static: it depends only on the attributes and needs no Initialize.
			PrintAttributes printAttributes = new PrintAttributes(attributes, PrinterType.Unknown);
			var layoutInfo = LayoutInfoGetterService.Instance.Get(
				printAttributes.LayoutType,
				printAttributes.PaperType,
				printAttributes.Borderless,
				printAttributes.BorderWidthType);

			//シャッフル系プリントと、リピート系プリントは-1を返す
			if (layoutInfo.ImageDeployType == ImageDeployType.Shuffle || layoutInfo.ImageDeployType == ImageDeployType.Repeat)
			{
				return -1;
			}

			//1ページ内で最大の画像数を求める
			int maxcount = 0;
			// maxcount is the largest ImageIndex among the layout's rectangles, used as the number
			// of images per page.
			foreach (var imagerect in layoutInfo.ImageRects)
			{
				if (maxcount < imagerect.ImageIndex)
				{
					maxcount = imagerect.ImageIndex;
				}
			}
			// The photo count is rounded up to a whole number of pages. For example, indices 1 to
			// 4 give maxcount 4; 6 photos give Ceiling(6/4) = 2, and 2 × 4 = 8.
			return (int)(Math.Ceiling((double)PhotoCount / (double)maxcount)) * maxcount;
		}

		/// <summary>
		/// シャッフル系レイアウトか
		/// </summary>
		private bool IsShuffleLayout { get { return _layouterForShuffle != null; } }

		/// <summary>
		/// スクエア系プリントか
		/// </summary>
		private bool IsSquareLayout { get { return _layoutType.ToLayoutCategory() == LayoutCategory.SquareSingle || _layoutType.ToLayoutCategory() == LayoutCategory.SquareNup; } }

		/// <summary>
		/// 条件によって、例外をスローする
		/// </summary>
		/// <param name="attributes">印刷属性</param>
		private void ThrowIfInvalid(IReadOnlyDictionary<AttributeKey, string> attributes = null)
		{
			if (_layoutType == LayoutType.None || _paperType == PaperType.None)
			{
				throw new InvalidOperationException("Initialize() is not executed yet.");
			}

			if (attributes != null)
			{
				// Compares against the enum names with case-sensitive string.Equals, so the
				// attribute must hold exactly the name that ToString produces.
				if (!attributes.ContainsKey(AttributeKey.LayoutType) || !string.Equals(attributes[AttributeKey.LayoutType], _layoutType.ToString()))
				{
					throw new ArgumentException("LayoutType is invalid.");
				}

				if (!attributes.ContainsKey(AttributeKey.PaperType) || !string.Equals(attributes[AttributeKey.PaperType], _paperType.ToString()))
				{
					throw new ArgumentException("PaperType is invalid.");
				}
			}
		}

		/// <summary>
		/// 印刷属性に応じたレイアウターを取得する
		/// </summary>
		/// <param name="attributes">印刷属性</param>
		/// <returns>印刷属性に応じたレイアウター</returns>
		private ILayouter GetLayouter(IReadOnlyDictionary<AttributeKey, string> attributes = null)
		{
			Borderless borderless;
			BorderWidthType borderWidthType;
			// the photo size in its frame (Crop without attributes, as the page count is taken)
			var fittingMethod = FittingMethod.Crop;
			if (attributes != null)
			{
				// These keys must be present when attributes are given; a missing key throws
				// KeyNotFoundException.
				borderless = (Borderless)Enum.Parse(typeof(Borderless), attributes[AttributeKey.Borderless]);
				borderWidthType = (BorderWidthType)Enum.Parse(typeof(BorderWidthType), attributes[AttributeKey.BorderWidthType]);
				fittingMethod = (FittingMethod)Enum.Parse(typeof(FittingMethod), attributes[AttributeKey.FittingMethod]);
			}
			else
			{
				// Without attributes, square layouts default to borderless with Normal border
				// width, and others to bordered with no border width.
				if (IsSquareLayout)
				{
					borderless = Borderless.True;
					borderWidthType = BorderWidthType.Normal;
				}
				else
				{
					borderless = Borderless.False;
					borderWidthType = BorderWidthType.None;
				}
			}
			// The layout info is fetched in both branches but is used only to build the
			// FixedLayouter.
			var layoutInfo = LayoutInfoGetterService.Instance.Get(_layoutType, _paperType, borderless, borderWidthType);

			ILayouter layouter;
			if (IsShuffleLayout)
			{
				// シャッフル系レイアウト
				layouter = _layouterForShuffle;
			}
			else
			{
				// 上記以外
				layouter = new FixedLayouter(layoutInfo, fittingMethod);
				layouter.SetEmptyImageTemplate(_emptyImageTemplate);
				layouter.SetImageList(_baseImages);
			}
			return layouter;
		}

		/// <summary>
		/// 指定された用紙・レイアウトの、切り抜き範囲（最終出力範囲）を求める
		/// </summary>
		/// <param name="paperInfo">用紙情報</param>
		/// <param name="layoutInfo">レイアウト情報</param>
		/// <returns>切り抜き範囲（最終出力範囲）</returns>
		private RectangleF GetDecorationClipRect(PaperInfo paperInfo, LayoutInfo layoutInfo)
		{
			// The listed types may clip to the borderless rectangle, which includes the
			// non-printable area. All others clip to the paper rectangle adjusted by the layout's
			// SaveImageClipInflate.
			switch (layoutInfo.LayoutType)
			{
				case LayoutType.NormalBase:
				case LayoutType.PosterBase:
				case LayoutType.TopLeftBase:
				case LayoutType.TopCenterBase:
				case LayoutType.TopRightBase:
				case LayoutType.LeftCenterBase:
				case LayoutType.CenterBase:
				case LayoutType.RightCenterBase:
				case LayoutType.BottomLeftBase:
				case LayoutType.BottomCenterBase:
				case LayoutType.BottomRightBase:
				case LayoutType.OverlayAll:
				case LayoutType.Shuffle1:
				case LayoutType.Shuffle2:
					// 画像レイアウトを保存するなら、プリント不可領域を含んでも良い
					return paperInfo.BorderlessRect;
				default:
					// それ以外は、保存する画像レイアウトはプリント不可領域を含んではならない
					return layoutInfo.SaveImageClipInflate.Inflate(paperInfo.PaperRect);
			}
		}

		/// <summary>
		/// 描画情報を保存したクラスを作る
		/// </summary>
		/// <param name="attributes">印刷属性</param>
		/// <param name="layouts">画像配置情報</param>
		/// <returns>描画情報を保存したクラス</returns>
		private LayoutMap GetLayoutMap(IReadOnlyDictionary<AttributeKey, string> attributes, ICollection<ImageLayoutData> layouts)
		{
			var layoutMap = new LayoutMap();

			var printAttributes = new PrintAttributes(attributes, PrinterType.Unknown);
			// Built from the attribute values, which ThrowIfInvalid has already required to match
			// _layoutType and _paperType.
			var layoutInfo = LayoutInfoGetterService.Instance.Get(printAttributes.LayoutType, printAttributes.PaperType, printAttributes.Borderless, printAttributes.BorderWidthType);
			var paperInfo = PaperInfoGetterService.Instance.Get(printAttributes.PaperType);
			// Landscape layouts on P or L switch to the landscape paper info, so the sizes and
			// rectangles below are the rotated ones; other paper types keep the original info.
			if (layoutInfo.PaperTypeLandscape == PaperTypeLandscape.True)
			{
				if (printAttributes.PaperType == PaperType.P)
				{
					paperInfo = PaperInfoGetterService.Instance.Get(PaperType.P_Landscape);
				}
				else if (printAttributes.PaperType == PaperType.L)
				{
					paperInfo = PaperInfoGetterService.Instance.Get(PaperType.L_Landscape);
				}
			}

			layoutMap.PaperSize = new SizeF(paperInfo.PaperRect.Size);
			layoutMap.PrintingRect = paperInfo.BorderlessRect;
			layoutMap.SaveClipRect = layoutInfo.SaveImageClipInflate.Inflate(paperInfo.PaperRect);
			layoutMap.DecorationClipRect = GetDecorationClipRect(paperInfo, layoutInfo);

			// ドットインフォは、ドット埋めがOFFなら、情報を与えない
			if (printAttributes.FillDots != FillDots.False && layoutInfo.ImageRects != null && layoutInfo.ImageRects.Length > 0)
			{
				layoutMap.DotInfo = paperInfo.DotInfo;
			}
			layoutMap.PreDrawInfo = layoutInfo.PreDrawInfo;
			layoutMap.PostDrawInfo = layoutInfo.PostDrawInfo;
			layoutMap.BorderColor = printAttributes.BorderColor.ToColor();
			layoutMap.FilterType = ConvertToImageFilter(printAttributes.FilterType);

			var imageSections = new List<LayoutImageSection>();

			// Shuffle sections come from the layouter's placements for this page and set no
			// BlankFrameRect, so it keeps its default empty rectangle.
			if (IsShuffleLayout)
			{
				var imageRectIndex = 0;
				foreach (var layout in layouts)
				{
					var layoutImageSection = new LayoutImageSection
					{
						ImageIndex = layout.ImageIndex,
						DrawRect = layout.BoundRect,
						TrimRect = layout.TrimRect,
						ClipRect = layout.ClipRect,
						MaskRect = layout.DotMaskRect,
					};
					imageSections.Add(layoutImageSection);
					imageRectIndex++;
				}
			}
			else
			{
				// Fixed sections cover every frame in the layout info, whatever the page index.
				foreach (var imageRect in layoutInfo.ImageRects)
				{
					LayoutImageSection layoutImageSection = new LayoutImageSection
					{
						ImageIndex = imageRect.ImageIndex,
						DrawRect = imageRect.DrawRect,
						TrimRect = imageRect.TrimRect,
						ClipRect = imageRect.ClipRect,
						MaskRect =  imageRect.DotMaskRect
					};

					// 重ねて重要です。
					// ブランクでうまるとき指定色をふくめて貼り付けるために
					// DotMaskRectは塗りのみの領域をあたえる ...
					// ブランクの見かけと塗りの範囲はことにします。
					Rectangle blankRect = imageRect.DrawRect;

					PaperType paperType = printAttributes.PaperType;
					switch (paperType)
					{
						// 中サイズ系の四種類
						case PaperType.L:
						case PaperType.L_Landscape:
						case PaperType.L_Padding:
						case PaperType.L_Padding_Landscape:
							// Inflate with negative values shrinks each side. For example,
							// (0,0,100,80) becomes (10,10,80,60), so the blank frame is drawn
							// inside the frame's draw area.
							blankRect.Inflate(-10, -10);
							break;

						// 上記以外
						default:
							if (printAttributes.Borderless == Borderless.True)
							{
								// Borderless, non-L paper shrinks by 50 per side. For example, a
								// width of 1000 becomes 900.
								blankRect.Inflate(-50, -50);
							}
							else
							{
								blankRect.Inflate(-10, -10);
							}
							break;
					}

					layoutImageSection.BlankFrameRect = blankRect;

					imageSections.Add(layoutImageSection);
				}
			}

			layoutMap.ImageSections = imageSections;

			return layoutMap;
		}



		/// <summary>
		/// FilterTypeからイメージフィルタに変換
		/// </summary>
		/// <param name="filterType"></param>
		private static ImageFilter.ImageFilter ConvertToImageFilter(FilterType filterType)
		{
			// Any FilterType not listed below maps to ImageFilter.None.
			ImageFilter.ImageFilter filter = ImageFilter.ImageFilter.None;
			switch (filterType)
			{
				case FilterType.Earybird: filter = ImageFilter.ImageFilter.Earlybird; break;
				case FilterType.Hefe: filter = ImageFilter.ImageFilter.Hefe; break;
				case FilterType.ToyCamera_C: filter = ImageFilter.ImageFilter.ToyCamera_Cold; break;
				case FilterType.ToyCamera_W: filter = ImageFilter.ImageFilter.ToyCamera_Warm; break;
				case FilterType.Xpro2: filter = ImageFilter.ImageFilter.Xpro2; break;
				case FilterType.BW: filter = ImageFilter.ImageFilter.BlackWhite; break;
				case FilterType.Sepia: filter = ImageFilter.ImageFilter.Sepia; break;
				case FilterType.Crossprocess: filter = ImageFilter.ImageFilter.Crossprocess; break;
				case FilterType.PopArt: filter = ImageFilter.ImageFilter.POPArt; break;
			}
			return filter;
		}

		/// <summary>
		/// 画像配置情報から画像情報を取得する
		/// </summary>
		/// <param name="layouts">画像配置情</param>
		/// <returns>画像情報</returns>
		private IList<ImageForm> GetImageForms(ICollection<ImageLayoutData> layouts)
		{
			var imageForms = new List<ImageForm>();
			var imageIndexSet = new HashSet<int>();

			// Only the first placement for each ImageIndex makes a form, so a repeated image
			// yields one ImageForm, in order of first appearance.
			foreach (var layout in layouts)
			{
				if (!imageIndexSet.Contains(layout.ImageIndex))
				{
					imageForms.Add(ConvertToImageForm(layout));
					imageIndexSet.Add(layout.ImageIndex);
				}
			}

			return imageForms;
		}

		/// <summary>
		/// 画像配置情報からImageFormを生成する
		/// </summary>
		/// <param name="layout">画像配置情</param>
		/// <returns>ImageForm</returns>
		private ImageForm ConvertToImageForm(ImageLayoutData layout)
		{
			var originalImage = layout.Image;

			// トリミング前の画像の範囲
			var originalRect = new RectangleF(0, 0, originalImage.Width, originalImage.Height);

			// ・トリミング後の表示枠の四辺の位置
			// ・画像の中心位置
			var boundRect = layout.BoundRect;
			// The centre is taken from the image's own width and height, before any transform.
			var imageCenter = new PointF((originalRect.Left + originalRect.Right) / 2, (originalRect.Top + originalRect.Bottom) / 2);

			// (X.1)画像を、中心を原点とした状態にする
			var alignRect = new AffineMatrix();
			// Moving the centre to the origin lets the flip, rotations and scaling below work
			// around the image centre.
			alignRect.PostTranslate(-imageCenter.X, -imageCenter.Y);

			// (X.3)EXIF情報を用いて画像を回転
			var exifMatrix = new AffineMatrix();
			if (ExifOrientationUtils.IsHorizontalFlip(originalImage.Orientation))
			{
				exifMatrix.PostScale(-1, 1);
			}
			// C# % keeps the sign, so negative angles stay negative; 0 or a whole number of turns
			// skips the rotation.
			var angle = ExifOrientationUtils.RotateAngle(originalImage.Orientation) % 360;
			if (angle != 0)
			{
				exifMatrix.PostRotate(angle);
			}
			alignRect.PostConcat(exifMatrix);

			// (X.4)画像を、クルクル回して、ちゃんとしたとこにおいておく
			AffineMatrix rotateMatrix = new AffineMatrix();
			angle = (layout.Angle) % 360;
			if (angle != 0)
			{
				rotateMatrix.PostRotate(angle);
			}
			alignRect.PostConcat(rotateMatrix);

			// A copy made before any scaling, so it can be scaled to TrimRect separately while
			// alignRect is scaled to BoundRect.
			AffineMatrix originalMatrix = new AffineMatrix(alignRect);

			//画像を表示枠（プリント範囲（枠内）、トリミング枠内に画像が収まるよう行列変換する）
			AffineMatrix imageMatrix = new AffineMatrix();
			AffineMatrix defimageMatrix = new AffineMatrix(alignRect);
			{
				{
					var drawRect = defimageMatrix.MapRect(originalRect);
					var drawSize = drawRect.Size;
					var trimSize = boundRect.Size;
					// Each drawn dimension is reduced by 1% (truncated to whole units) before the
					// ratio is taken, so the image slightly overfills the frame. For example,
					// 4000×3000 becomes 3960×2970; with a 1200×900 frame both ratios are about
					// 0.30303 instead of 0.3.
					drawSize.Width -= (int)(drawSize.Width * 0.01);
					drawSize.Height -= (int)(drawSize.Height * 0.01);
					// Max chooses covering over fitting. For a 1200×600 frame and a 4000×3000
					// image, Max(0.3, 0.2) = 0.3 fills the width and lets the height overflow the
					// frame.
					float viewRatio = Math.Max(trimSize.Width / drawSize.Width, trimSize.Height / drawSize.Height);
					imageMatrix.PostScale(viewRatio, viewRatio);
					alignRect.PostConcat(imageMatrix);
				}

				var trimMatrix = new AffineMatrix();
				{
					// 拡大・縮小
					var drawRect = originalMatrix.MapRect(originalRect);
					var drawSize = drawRect.Size;
					var trimSize = layout.TrimRect.Size;
					// Same cover rule against TrimRect, without the 1% reduction.
					float viewRatio = Math.Max(trimSize.Width / drawSize.Width, trimSize.Height / drawSize.Height);

					trimMatrix.PostScale(viewRatio, viewRatio);
					originalMatrix.PostConcat(trimMatrix);
				}
			}

			var isValid = true;
			// An image with the template's Id gives a form with IsValid false, which
			// LayoutPage.HasBlank reports.
			if (_emptyImageTemplate != null && originalImage.Id == _emptyImageTemplate.Id)
			{
				// 空き枠候補画像なら、画像なしフォーム
				isValid = false;
			}

			var colorAdjustSettings = new ColorAdjustSettings();

			// Matrix and DefaultMatrix are each built from the same scaled alignRect, and
			// TrimmingMatrix from the trim-scaled copy. Every form starts with new default
			// colour-adjust settings.
			return new ImageForm
			{
				BaseImage = originalImage,
				Matrix = new AffineMatrix(alignRect), // (X.5) 原寸の自由変形行列
				DefaultMatrix = new AffineMatrix(alignRect),  // 初期値（印刷枠いっぱいに貼る行列）
				TrimmingMatrix = new AffineMatrix(originalMatrix), // (X.6) トリミング枠にあたるよう変形した行列
				IsValid = isValid,
				ColorAdjustSettings = colorAdjustSettings,
			};
		}
	}
}
