/*
 * Places images into the fixed slots of a LayoutInfo, page by page. A page holds as many images as
 * the highest slot ImageIndex, images fill the pages in order, and only the last page can be
 * short. For each slot, MakePageLayoutData picks an image from the page offset and the slot index;
 * when images run out it either wraps around or uses the empty template. MakeImageLayoutData then
 * decides whether to turn the image 90 degrees to match the slot's shape, and fits it inside or
 * over the draw and trim rectangles according to the fitting method.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using FENLEDEX.Library.Common;
using FENLEDEX.Library.Layout.Information;
using FENLEDEX.Library.PrintCapabilities;

namespace FENLEDEX.Library.Layout.Layouter
{
    internal class FixedLayouter : BaseLayouter
    {
        // 長方形の向きの定義。
        enum RectForm
        {
            Square,
            Portrait,    // 縦長
            Landscape,   // 横長
        }

        private int _maxImageCount;
        private readonly LayoutInfo _layoutInfo;
        private FittingMethod _fittingMethod = FittingMethod.Inside;

        public FixedLayouter(LayoutInfo layoutInfo, FittingMethod fittingMethod)
        {
            // 配置パターンの最大配置画像数を取得する。
            // ImageRectsから最大のインデックスを探す。
            _maxImageCount = 0;
            if (layoutInfo != null)
            {
                // ImageIndex values are 1-based, so the largest one is the per-page capacity;
                // slots that share an index show the same image. Aggregate without a seed throws
                // InvalidOperationException when ImageRects is empty.
                _maxImageCount = System.Linq.Enumerable.Aggregate(System.Linq.Enumerable.Select(layoutInfo.ImageRects, x => x.ImageIndex),
                     Math.Max);
            }

            _layoutInfo = layoutInfo;
            _fittingMethod = fittingMethod;
        }

        // ページインデックスに該当する配置の数
        public override int GetPageImageCount(int pageIndex)
        {
            int images = GetImageCount();
            int pageCount = GetPageCount();
            if (pageIndex >= pageCount)
            {
                throw new System.ArgumentOutOfRangeException("pageIndex");
            }

            int itemsOnMaxImagesPage = _maxImageCount;
            int itemsOnPage = 0;
            if (pageIndex < pageCount - 1)
            {
                itemsOnPage = itemsOnMaxImagesPage;
            }
            else
            {
                int remainder = images % itemsOnMaxImagesPage;
                // Example: 10 images at 4 per page give pages of 4, 4 and 10 % 4 = 2, while 8
                // images give a last page of 4, not 0.
                itemsOnPage = (remainder == 0) ? itemsOnMaxImagesPage : remainder;
            }

            return itemsOnPage;
        }

        /// <summary>
        /// 1ページに配置可能な画像数を取得する。
        /// </summary>
        /// <returns></returns>
        protected override int GetLayoutableImageCount()
        {
            return _maxImageCount;
        }

        protected override BaseLayouter.PageLayoutData MakePageLayoutData(int pageIndex, bool isShuffleLayoutLandscape)
        {
            bool isRepeat = (_layoutInfo.ImageDeployType == ImageDeployType.Repeat);

            // ページ先頭の画像位置を計算する。
            int imageCount = this.GetImageCount();
            int offset = this.GetLayoutableImageCount() * pageIndex;

            var layoutDataList = new List<ImageLayoutData>();
            
            foreach (var imageRect in _layoutInfo.ImageRects)
            {
                // Example: with a capacity of 4, the slot with ImageIndex 3 on page 1 maps to
                // image 4 * 1 + 2 = 6.
                int arrayIndex = offset + (imageRect.ImageIndex - 1);

                // 画像数を超えた場合。
                if (arrayIndex >= imageCount)
                {
                    // With Repeat the images wrap around, so with 5 images index 6 becomes 6 % 5 =
                    // 1. Otherwise the slot gets the empty template when one is set, or is left
                    // out of the page entirely.
                    if (isRepeat)
                    {
                        // 繰り返し配置の場合は、配列数の剰余で回すだけ。
                        arrayIndex %= imageCount;
                    }
                    else
                    {
                        if (_emptyImageTemplate != null)
                        { 
                            // 空白画像を使用する。
                            var emptyLayoutData = this.MakeImageLayoutData(imageRect, _emptyImageTemplate);
                            layoutDataList.Add(emptyLayoutData);
                        }
                       
                        continue;
                    }
                }

                var image = GetImage(arrayIndex);
                var layoutData = this.MakeImageLayoutData(imageRect, image);

                layoutDataList.Add(layoutData);
            }

            // The orientation argument is not used here and false is stored, so BaseLayouter keeps
            // this page cached only for calls made with false.
            return new BaseLayouter.PageLayoutData(layoutDataList, false);
        }

        private ImageLayoutData MakeImageLayoutData(ImageRect imageRect, IBaseImage image)
        {
            // The slot's shape comes from BaseRect, while the fitting below uses DrawRect and
            // TrimRect.
            var rectForm = this.GetRectForm(imageRect.BaseRect.Size);

            int imageWidth = image.Width;
            int imageHeight = image.Height;
            // Width and height are swapped first for EXIF rotations that are not a multiple of
            // 180, so the shape compared against the slot is the upright one.
            if ((ExifOrientationUtils.RotateAngle(image.Orientation) % 180) != 0)
            {
                imageWidth = image.Height;
                imageHeight = image.Width;
            }

            var imageForm = this.GetRectForm(new Size(imageWidth, imageHeight));

            var imageSize = new Size(imageWidth, imageHeight);

            int angle = this.GetFittingDrawAngle(imageForm, rectForm);
            // Both 90 and -90 leave a non-zero remainder (C# keeps the sign, so -90 % 180 = -90),
            // so the fitted size is swapped for either turn.
            if ((angle % 180) != 0)
            {
                imageSize = new Size(imageHeight, imageWidth);
            }

            var drawRect = this.FitSizeToRect(imageSize, imageRect.DrawRect);
            var trimRect = this.FitSizeToRect(imageSize, imageRect.TrimRect);

            var clipRect = imageRect.ClipRect;
            var dotMaskRect = imageRect.DotMaskRect;

            return new ImageLayoutData(image, imageRect.ImageIndex,  drawRect, trimRect, clipRect, dotMaskRect, angle);
        }

        /// <summary>
        /// Scales the size uniformly and centres it on rect. Example: 400x300 into a 200x200 rect
        /// at the origin gives zooms of 0.5 and 0.667. Crop takes the larger and returns (-33.3, 0,
        /// 266.7, 200), which spills past rect; Inside takes the smaller and returns (0, 25, 200,
        /// 150).
        /// </summary>
        private RectangleF FitSizeToRect(Size size, Rectangle rect)
        {
            float zoom;
            var x_zoom = (float)rect.Width / (float)size.Width;
            var y_zoom = (float)rect.Height / (float)size.Height;
            if (_fittingMethod == FittingMethod.Crop)
            {
                zoom = Math.Max(x_zoom, y_zoom);
            }
            else
            {
                zoom = Math.Min(x_zoom, y_zoom);
            }

            var center_x = (rect.Left + rect.Right) / 2.0f;
            var center_y = (rect.Top + rect.Bottom) / 2.0f;
            var center = new PointF(center_x, center_y);

            var new_w = size.Width * zoom;
            var new_h = size.Height * zoom;
            var new_x = center.X - (new_w / 2.0f);
            var new_y = center.Y - (new_h / 2.0f);

            return new RectangleF(new_x, new_y, new_w, new_h);
        }

        RectForm GetRectForm(Size rectSize)
        {
            RectForm rectForm = RectForm.Square;
            if (rectSize.Width < rectSize.Height)
            {
                rectForm = RectForm.Portrait;
            }
            else if (rectSize.Width > rectSize.Height)
            {
                rectForm = RectForm.Landscape;
            }
            return rectForm;
        }

        private int GetFittingDrawAngle(RectForm imageForm, RectForm rectForm)
        {
            int angle = 0;
            
            // With auto rotation off, every image keeps an angle of 0.
            if (!_layoutInfo.ImageAutoRotation)
            {
                return angle;
            }

            bool isSameMaxSide = (imageForm == RectForm.Square || rectForm == RectForm.Square);   //画像か配置矩形のいずれかがSquareの場合は最大辺が同一になる
            LayoutCategory layoutCategory = _layoutInfo.LayoutType.ToLayoutCategory();

            // Example: a Landscape image in a Portrait slot gets -90 on paper C with a Single or
            // Nup layout, and 90 on any other paper or category.
            if (_layoutInfo.PaperType == PaperType.C
                && (layoutCategory == LayoutCategory.Single || layoutCategory == LayoutCategory.Nup))
            {
                // C用紙のシングル・Nupの場合は、画像を反時計回りに90度回転させる。
                // 縦横方向が同じ場合は回転させない。
                angle = (isSameMaxSide || imageForm == rectForm) ? 0 : -90;
            }
            else
            {
                // 上記以外の場合、画像と配置先エリアの縦横方向が異なる場合は
                // 時計回りに90度回転させる。
                angle = (isSameMaxSide || imageForm == rectForm) ? 0 : 90;
            }

            return angle;
        }
    }
}
