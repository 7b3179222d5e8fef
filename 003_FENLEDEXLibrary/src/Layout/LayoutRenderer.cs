/*
 * Draws a layout page onto a stream-backed Canvas. The page rectangle is chosen by RenderPageType,
 * and a page matrix shifts it to the canvas origin. For each image section, the image form's own
 * matrix is moved to the centre of the section's DrawRect, then passed through that page matrix,
 * and paired with a rounded clip rectangle in a CanvasState. RenderPageImage paints every layer in
 * a fixed order. RenderTrimmingImage crops the output to one section. Both public render methods
 * hold one lock per instance, so renders on the same renderer run one at a time.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Threading;

using FENLEDEX.Library.Common;
using FENLEDEX.Library.ImageFilter;
using ImageFilterType = FENLEDEX.Library.ImageFilter.ImageFilter;
using FENLEDEX.Library.Layout.Information;
using FENLEDEX.Library.Layout.Layouter;
using FENLEDEX.Library.Log;

namespace FENLEDEX.Library.Layout
{
	/// <summary>
	/// Page描画オプション基底クラス.
	/// </summary>
	/// <remarks>
	/// 描画処理に使用するオプション.
	/// </remarks>
	public class RenderOption
	{
		/// <summary>
		/// 出力レンダリング画像種別.
		/// </summary>
		/// <value>The type of the render page.</value>
		public RenderPageType RenderPageType { get; set; }
		/// <summary>
		/// ページレンダリング画像制限サイズの設定.
		/// </summary>
		/// <value>The size of the page limit.</value>
		public Size PageLimitSize { get; set; } = Size.Empty;

		/// <summary>
		/// Passed unchanged to each Canvas.DrawImage call this renderer makes.
		/// </summary>
		public bool IsReflectScreenScale = false;
	}
	/// <summary>
	/// レイアウトレンダラー.
	/// </summary>
	public class LayoutRenderer
	{
		public RenderOption RenderOption { get; private set; }
		/// <summary>
		/// Both RenderPageImage and RenderTrimmingImage hold this lock for their whole body.
		/// </summary>
		private Object _renderLock = new Object();
		/// <summary>
		/// Initializes a new instance of the <see cref="LayoutRenderer"/> class.
		/// </summary>
		/// <param name="renderOption">Render option.</param>
		public LayoutRenderer(RenderOption renderOption = default(RenderOption))
		{
			// A null or omitted option is replaced by a fresh RenderOption, so RenderOption is
			// never null inside the render methods.
			if (renderOption != null)
			{
				RenderOption = renderOption;
			}
			else
			{
				RenderOption = new RenderOption();
			}
		}

		/// <summary>
		/// Renders the whole page. When isDisableImage is true, both the images and the filter pass
		/// are skipped. Any addImages are drawn last, on top of everything else.
		/// </summary>
		public void RenderPageImage(Stream stream, LayoutPage page, CancellationToken cancelToken, bool isDisableImage = false, List<IAdditionalImage> addImages = null)
		{
			lock (_renderLock)
			{
				try
				{
					DebugLog.Start(this);

					if (stream == null)
					{
						throw new ArgumentNullException(nameof(stream));
					}

					if (page == null)
					{
						// A null page raises InvalidDataException whose message is the parameter
						// name.
						throw new InvalidDataException(nameof(page));
					}

					var pageMatrix = new AffineMatrix();

					var pageRect = GetPageRect(page.LayoutMap, RenderOption.RenderPageType);
					// Moves the page rectangle's top-left corner to the canvas origin, e.g. a
					// PrintingRect at (10,20) puts a point at (10,20) at (0,0).
					pageMatrix.PostTranslate(-pageRect.X, -pageRect.Y);
					pageMatrix.MapRect(pageRect);

					// The canvas takes the page rectangle's size, converted with SizeF.ToSize,
					// which truncates fractions.
					using (var canvas = new Canvas(stream, pageRect.Size.ToSize(), cancelToken, Canvas.ColorType.FullColor))
					{
						// Clearing first leaves any area no layer paints white.
						canvas.Clear(Color.White);
						RenderPage(canvas, pageMatrix, page, cancelToken, isDisableImage, addImages);
						canvas.Save();
					}
				}
				catch (Exception e)
				{
					DebugLog.Error(this, e);
					throw;
				}
				finally
				{
					DebugLog.End(this);
				}
			}
		}

		/// <summary>
		/// imageIndex is zero-based while section.ImageIndex is one-based, so index 0 selects the
		/// section with ImageIndex 1. First throws if no section matches.
		/// </summary>
		public void RenderTrimmingImage(Stream stream, LayoutPage page, int imageIndex, CancellationToken cancelToken)
		{
			lock (_renderLock)
			{
				try
				{
					DebugLog.Start(this);

					if (stream == null)
					{
						throw new ArgumentNullException(nameof(stream));
					}

					if (page == null)
					{
						throw new InvalidDataException(nameof(page));
					}

					var section = page.LayoutMap.ImageSections.First(a => a.ImageIndex - 1 == imageIndex);
					// The crop box is the part of the section's DrawRect that lies inside its
					// ClipRect.
					var sectionBBox = RectangleF.Intersect(section.DrawRect, section.ClipRect);

					var pageRect = GetPageRect(page.LayoutMap, RenderOption.RenderPageType);

					var pageMatrix = new AffineMatrix();
					var matrix = new AffineMatrix();
					matrix.PostTranslate(-pageRect.X, -pageRect.Y);
					matrix.MapRect(pageRect);

					// The two translations add up to minus the crop box's corner. With pageRect at
					// (10,20) and the box at (50,70): (10-50, 20-70) = (-40,-50), then (-10,-20),
					// giving (-50,-70), so the box's top-left lands at the canvas origin.
					pageMatrix.PostTranslate(pageRect.X - sectionBBox.X, pageRect.Y - sectionBBox.Y);
					pageMatrix.PostConcat(matrix);

					var state = GetRenderingImageCanvasState(pageMatrix, page, section);
					using (var canvas = new Canvas(stream, state.ClipRect.Size.ToSize(), cancelToken, Canvas.ColorType.FullColor))
					{
						canvas.Clear(Color.White);
						// Only the background, this section's mask and image, and the filter
						// restricted to this one image are drawn. Dots and the pre/post draw info
						// are left out.
						RenderBackground(canvas, pageMatrix, page.LayoutMap, cancelToken);
						RenderSectionImage(canvas, pageMatrix, page, section, cancelToken);
						RenderFilter(canvas, pageMatrix, page, cancelToken, new List<int>() { imageIndex });
						canvas.Save();
					}
				}
				catch (Exception e)
				{
					DebugLog.Error(this, e);
					throw;
				}
				finally
				{
					DebugLog.End(this);
				}
			}
		}

		/// <summary>
		/// Returns the whole-pixel output size and the matrix for the page. The page is only ever
		/// scaled down, keeping its aspect ratio, so that it fits inside PageLimitSize. Example: a
		/// 2000x1000 page with a 1000x1000 limit gives xScale 0.5 and yScale 1; the smaller, 0.5,
		/// is used, giving 1000x500.
		/// </summary>
		public static Tuple<SizeF, AffineMatrix> GetPageImageOutline(LayoutMap map, RenderOption option)
		{
			var pageMatrix = new AffineMatrix();

			var pageRect = GetPageRect(map, option.RenderPageType);
			pageMatrix.PostTranslate(-pageRect.X, -pageRect.Y);

			if (option != null && !option.PageLimitSize.IsEmpty)
			{
				if (pageRect.Width > option.PageLimitSize.Width || pageRect.Height > option.PageLimitSize.Height)
				{
					var xScale = option.PageLimitSize.Width / pageRect.Width;
					var yScale = option.PageLimitSize.Height / pageRect.Height;
					var scale = Math.Min(xScale, yScale);
					pageMatrix.PostScale(scale, scale);
				}
			}

			var outputSize = pageMatrix.MapRect(pageRect).Size;
			// Fractional pixels are dropped so that the size is a whole number of pixels.
			outputSize.Width = (float)outputSize.Width.ToFloor();
			outputSize.Height = (float)outputSize.Height.ToFloor();

			return new Tuple<SizeF, AffineMatrix>(outputSize, pageMatrix);
		}

		/// <summary>
		/// Maps the clip through the page matrix and rounds the left and right edges separately, so
		/// width = round(right) - round(left). Example: X 10.4 and Width 20.3 give left 10 and
		/// right round(30.7) = 31, so width 21. Rects that share an edge therefore meet exactly. An
		/// empty clip stays Empty.
		/// </summary>
		public static RectangleF GetRenderingClipRect(AffineMatrix pageMatrix, RectangleF clipRect)
		{
			var renderingClip = RectangleF.Empty;
			if (!clipRect.IsEmpty)
			{
				renderingClip = pageMatrix.MapRect(clipRect);
				renderingClip = new RectangleF
				{
					X = renderingClip.X.ToRound(),
					Y = renderingClip.Y.ToRound(),
					Width = (renderingClip.X + renderingClip.Width).ToRound() - renderingClip.X.ToRound(),
					Height = (renderingClip.Y + renderingClip.Height).ToRound() - renderingClip.Y.ToRound()
				};
			}
			return renderingClip;
		}

		/// <summary>
		/// A RenderPageType with no case here yields an empty rectangle. PaperImage covers the
		/// paper from (0,0).
		/// </summary>
		private static RectangleF GetPageRect(LayoutMap map, RenderPageType renderPageType)
		{
			var pageRect = RectangleF.Empty;
			switch (renderPageType)
			{
				case RenderPageType.PrintImage:
					pageRect = map.PrintingRect;
					break;
				case RenderPageType.SaveImage:
					pageRect = map.SaveClipRect;
					break;
				case RenderPageType.PaperImage:
					pageRect = new RectangleF(new PointF(), map.PaperSize);
					break;
			}

			return pageRect;
		}

		/// <summary>
		/// Layers are painted in this order, each over the previous ones. The post-draw info and
		/// additional images come after the filter pass, so the filter has not changed them.
		/// </summary>
		private void RenderPage(Canvas canvas, AffineMatrix pageMatrix, LayoutPage page, CancellationToken cancelToken, bool isDisableImage, List<IAdditionalImage> addImages)
		{
			RenderBackground(canvas, pageMatrix, page.LayoutMap, cancelToken);
			RenderDots(canvas, pageMatrix, page.LayoutMap, cancelToken);
			RenderPreDrawInfo(canvas, pageMatrix, page.LayoutMap, cancelToken);
			if (!isDisableImage)
			{
				RenderImages(canvas, pageMatrix, page, cancelToken);
				RenderFilter(canvas, pageMatrix, page, cancelToken);
			}
			RenderPostDrawInfo(canvas, pageMatrix, page.LayoutMap, cancelToken);

			if (addImages != null)
			{
				foreach (var addImage in addImages)
				{
					RenderAddImages(canvas, pageMatrix, addImage, page, cancelToken);
				}
			}
		}

		/// <summary>
		/// Fills the printing area with the map's BorderColor.
		/// </summary>
		private void RenderBackground(Canvas canvas, AffineMatrix pageMatrix, LayoutMap map, CancellationToken cancelToken)
		{
			if (canvas == null || pageMatrix == null || map == null)
			{
				return;
			}

			var renderingRect = pageMatrix.MapRect(map.PrintingRect);

			cancelToken.ThrowIfCancellationRequested();

			canvas.FillRect(new List<RectangleF> { renderingRect }, map.BorderColor);
		}

		/// <summary>
		/// Builds a CountX by CountY grid of dots in one list and fills it with a single color in
		/// one call.
		/// </summary>
		private void RenderDots(Canvas canvas, AffineMatrix pageMatrix, LayoutMap map, CancellationToken cancelToken)
		{
			if (canvas == null || pageMatrix == null || map == null || map.DotInfo == null)
			{
				return;
			}

			// 地色のバランス、処理時間を勘案して、左上から下方向に水平スキャンラインを作りながら処理するのが良い
			var renderingDotRects = new List<RectangleF>();
			for (int y = 0; y < map.DotInfo.CountY; ++y)
			{
				// StartPoint is the centre of the first dot, so half the dot size is subtracted.
				// Example: StartPoint.Y 5, dot height 2, Interval.Height 10 puts row 1 at 5-1+10 =
				// 14.
				var dotY = map.DotInfo.StartPoint.Y - map.DotInfo.DotSize.Height / 2f + (map.DotInfo.Interval.Height * y);
				for (int x = 0; x < map.DotInfo.CountX; ++x)
				{
					cancelToken.ThrowIfCancellationRequested();
					var dotX = map.DotInfo.StartPoint.X - map.DotInfo.DotSize.Width / 2f + (map.DotInfo.Interval.Width * x);

					var dotRect = pageMatrix.MapRect(new RectangleF(dotX, dotY, map.DotInfo.DotSize.Width, map.DotInfo.DotSize.Height));
					var renderingDotRect = new RectangleF
					{
						X = dotRect.X.ToRound(),
						Y = dotRect.Y.ToRound(),
						Width = Math.Max(1, dotRect.Width.ToRound()),
						Height = Math.Max(1, dotRect.Height.ToRound())
					};
					renderingDotRects.Add(renderingDotRect);
				}
			}

			var color = map.GetColor(map.DotInfo.FillColorType);

			canvas.FillRect(renderingDotRects, color);
		}

		private void RenderPreDrawInfo(Canvas canvas, AffineMatrix pageMatrix, LayoutMap map, CancellationToken cancelToken)
		{
			if (canvas == null || pageMatrix == null || map == null || map.PreDrawInfo == null)
			{
				return;
			}

			RenderOptionalDrawInfo(canvas, pageMatrix, map.PreDrawInfo, map.GetColor, cancelToken);
		}

		/// <summary>
		/// Fills the MaskRect of every section whose form exists and is valid with the Border
		/// color, then draws each valid form into all of its sections.
		/// </summary>
		private void RenderImages(Canvas canvas, AffineMatrix pageMatrix, LayoutPage page, CancellationToken cancelToken)
		{
			if (canvas == null || pageMatrix == null || page == null)
			{
				return;
			}

			cancelToken.ThrowIfCancellationRequested();
			var maskRects = new List<RectangleF>();
			foreach (var section in page.LayoutMap.ImageSections)
			{
				// ImageIndex is one-based, so sections that point past the last form are skipped.
				var imageId = section.ImageIndex - 1;
				if (imageId >= page.ImageForms.Count)
				{
					continue;
				}

				if (!page.ImageForms[imageId].IsValid)
				{
					continue;
				}

				maskRects.Add(pageMatrix.MapRect(section.MaskRect));
			}

			if (maskRects.Count > 0)
			{
				canvas.FillRect(maskRects, page.LayoutMap.GetColor(FillColorType.Border));
			}

			for (var i = 0; i < page.ImageForms.Count; ++i)
			{
				if (page.ImageForms[i].IsValid)
				{
					cancelToken.ThrowIfCancellationRequested();
					canvas.DrawImage(GetRenderingImageCanvasStates(pageMatrix, page, i, cancelToken), page.ImageForms[i].BaseImage, this.RenderOption.IsReflectScreenScale, page.ImageForms[i].ColorAdjustSettings);
				}
			}
		}

		private void RenderAddImages(Canvas canvas, AffineMatrix pageMatrix, IAdditionalImage addImage, LayoutPage page, CancellationToken cancelToken)
		{
			// Additional images are clipped to the map's DecorationClipRect, mapped and rounded
			// like any section clip.
			var renderingClip = GetRenderingClipRect(pageMatrix, page.LayoutMap.DecorationClipRect);

			canvas.DrawDecorationImage(renderingClip, addImage);
			canvas.DrawDecoration(pageMatrix, addImage, this.RenderOption.RenderPageType);
		}

		/// <summary>
		/// Builds an off-screen mask the size of the canvas: black everywhere, white where valid
		/// images fall. ConvertFilter then converts the canvas pixels using that mask. Without
		/// imageIndexes, every form is included.
		/// </summary>
		private void RenderFilter(Canvas canvas, AffineMatrix pageMatrix, LayoutPage page, CancellationToken cancelToken, IEnumerable<int> imageIndexes = null)
		{
			if (canvas == null || pageMatrix == null || page == null)
			{
				return;
			}

			if (page.LayoutMap.FilterType == ImageFilterType.None)
			{
				return;
			}

			if (imageIndexes == null)
			{
				imageIndexes = Enumerable.Range(0, page.ImageForms.Count);
			}

			using (var imageMaskCanvas = new Canvas(null, new SizeF(canvas.Width, canvas.Height), cancelToken, Canvas.ColorType.FullColor))
			{
				imageMaskCanvas.Clear(Color.Black);

				foreach (var index in imageIndexes)
				{
					if (page.ImageForms[index].IsValid)
					{
						cancelToken.ThrowIfCancellationRequested();
						var baseSize = new SizeF(page.ImageForms[index].BaseImage.Width, page.ImageForms[index].BaseImage.Height);
						imageMaskCanvas.FillRect(GetRenderingImageCanvasStates(pageMatrix, page, index, cancelToken), baseSize, Color.White);
					}
				}

				var convertFilter = new ConvertFilter
				{
					ImageFilter = page.LayoutMap.FilterType,
				};
				convertFilter.ConvertColor(canvas.Width * canvas.Height, canvas.GetPixels(), imageMaskCanvas.GetPixels());
			}
		}

		private void RenderPostDrawInfo(Canvas canvas, AffineMatrix pageMatrix, LayoutMap map, CancellationToken cancelToken)
		{
			if (canvas == null || pageMatrix == null || map == null || map.PostDrawInfo == null)
			{
				return;
			}

			RenderOptionalDrawInfo(canvas, pageMatrix, map.PostDrawInfo, map.GetColor, cancelToken);
		}

		/// <summary>
		/// Groups consecutive infos that share a FillColorType and fills each run with one call, so
		/// draw order is kept. Example: types A, A, B, A give three fills. An info with an empty
		/// DrawRect is skipped and does not end a run.
		/// </summary>
		private void RenderOptionalDrawInfo(Canvas canvas, AffineMatrix pageMatrix, OptionalDrawInfo[] infos, Func<FillColorType, Color> getColor, CancellationToken cancelToken)
		{
			if (canvas == null || pageMatrix == null || infos == null || !infos.Any())
			{
				return;
			}

			var colorType = infos.First().FillColorType;
			var rects = new List<RectangleF>();

			foreach (var info in infos)
			{
				cancelToken.ThrowIfCancellationRequested();
				if (info.DrawRect.IsEmpty)
				{
					continue;
				}

				if (colorType != info.FillColorType)
				{
					canvas.FillRect(rects, getColor(colorType));
					colorType = info.FillColorType;
					rects.Clear();
				}

				var dotRect = pageMatrix.MapRect(new RectangleF(info.DrawRect.X, info.DrawRect.Y, info.DrawRect.Width, info.DrawRect.Height));
				var renderingDotRect = new RectangleF
				{
					X = dotRect.X.ToRound(),
					Y = dotRect.Y.ToRound(),
					Width = Math.Max(1, dotRect.Width.ToRound()),
					Height = Math.Max(1, dotRect.Height.ToRound())
				};

				rects.Add(renderingDotRect);
			}

			if (rects.Count > 0)
			{
				canvas.FillRect(rects, getColor(colorType));
			}
		}

		/// <summary>
		/// Draws one section: its mask in the Border color, then its image. Nothing is drawn when
		/// the form is invalid or GetRenderingImageCanvasState returns null.
		/// </summary>
		private void RenderSectionImage(Canvas canvas, AffineMatrix pageMatrix, LayoutPage page, LayoutImageSection section, CancellationToken cancelToken)
		{
			if (canvas == null || pageMatrix == null || page == null || section == null)
			{
				return;
			}

			var imageIndex = section.ImageIndex - 1;
			if (!page.ImageForms[imageIndex].IsValid)
			{
				return;
			}

			var state = GetRenderingImageCanvasState(pageMatrix, page, section);

			if (state != null)
			{
				cancelToken.ThrowIfCancellationRequested();
				// The MaskRect is mapped through pageMatrix, as in RenderImages.
				canvas.FillRect(new List<RectangleF> { pageMatrix.MapRect(section.MaskRect) }, page.LayoutMap.GetColor(FillColorType.Border));
				cancelToken.ThrowIfCancellationRequested();
				canvas.DrawImage(new List<CanvasState> { state }, page.ImageForms[imageIndex].BaseImage, this.RenderOption.IsReflectScreenScale, page.ImageForms[imageIndex].ColorAdjustSettings);
			}
		}

		/// <summary>
		/// One image can appear in several sections, so this returns one state for each section
		/// that references imageIndex.
		/// </summary>
		private IEnumerable<CanvasState> GetRenderingImageCanvasStates(AffineMatrix pageMatrix, LayoutPage page, int imageIndex, CancellationToken cancelToken)
		{
			var results = new List<CanvasState>();
			foreach (var section in page.LayoutMap.ImageSections.Where(a => a.ImageIndex - 1 == imageIndex))
			{
				cancelToken.ThrowIfCancellationRequested();

				var state = GetRenderingImageCanvasState(pageMatrix, page, section);
				if (state != null)
				{
					results.Add(state);
				}
			}

			return results;
		}

		/// <summary>
		/// Returns null when the section's one-based ImageIndex has no form, or when that form is
		/// null.
		/// </summary>
		private CanvasState GetRenderingImageCanvasState(AffineMatrix pageMatrix, LayoutPage page, LayoutImageSection section)
		{
			var imageId = section.ImageIndex - 1;
			if (imageId >= page.ImageForms.Count)
			{
				return null;
			}

			var imageForm = page.ImageForms[imageId];
			if (imageForm == null)
			{
				return null;
			}

			// The form's matrix is relative to the centre of the section's DrawRect, e.g. a
			// DrawRect of (100,200,50,40) has its centre at (125,220).
			var centerX = section.DrawRect.X + (section.DrawRect.Width / 2f);
			var centerY = section.DrawRect.Y + (section.DrawRect.Height / 2f);

			var matrix = new AffineMatrix(imageForm.Matrix);
			matrix.PostTranslate(centerX, centerY);
			matrix.PostConcat(pageMatrix);

			var renderingClip = GetRenderingClipRect(pageMatrix, section.ClipRect);

			return new CanvasState(matrix, renderingClip);
		}
	}

	/// <summary>
	/// Holds the device matrix and rounded clip rectangle that Canvas uses to draw or mask one
	/// image section.
	/// </summary>
	class CanvasState
	{
		public AffineMatrix Matrix { get; private set; }
		public RectangleF ClipRect { get; private set; }

		public CanvasState(AffineMatrix matrix, RectangleF clipRect)
		{
			Matrix = matrix;
			ClipRect = clipRect;
		}
	}
}
