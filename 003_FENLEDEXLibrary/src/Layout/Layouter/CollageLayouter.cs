/*
 * Lays out pages for the shuffle layout types by handing each page's images to CollageWrapper and
 * reading back the positions it computes. Images are spread evenly over the page count that
 * BaseLayouter derives from the collage capacity. Pages therefore differ by at most one image, and
 * the extra images go to the first pages. Every page build reuses the single wrapper, so pages are
 * produced one at a time, each through CreatePage, AddImageInfo, CalculateLayout and
 * GetImageLayout in that order.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using CommonSources;
using FENLEDEX.Library.Common;
using FENLEDEX.Library.PrintCapabilities;

namespace FENLEDEX.Library.Layout.Layouter
{
    internal class CollageLayouter : BaseLayouter
    {
        private int _pageWidth;
        private int _pageHeight;
        private CollageWrapper _collageWrapper;

        public CollageLayouter(LayoutType layoutType, int pageWidth, int pageHeight)
        {
            _pageWidth = pageWidth;
            _pageHeight = pageHeight;

            _collageWrapper = new CollageWrapper(layoutType);
        }

        public override int GetPageImageCount(int pageIndex)
        {
            // ページあたりのイメージ数を計算する。
            // 余りは先頭のページから１画像ずつ割り当てる。
            int images = GetImageCount();
            int pages = GetPageCount();
            if (pageIndex >= pages)
            {
                throw new ArgumentOutOfRangeException("pageIndex");
            }

            // Example: 22 images on 3 pages give 22 / 3 = 7 and 22 % 3 = 1, so page 0 holds 8
            // images and pages 1 and 2 hold 7 each.
            int page_images = images / pages;
            int reminds_images = images % pages;

            return page_images + ((pageIndex < reminds_images) ? 1 : 0);
        }

        /// <summary>
        /// レイアウトを再計算させる。
        /// </summary>
        public void ShuffleLayout()
        {
            // 再計算フラグを持たせる。
            // GetPageImageLayoutData() 呼び出し時に再計算させる。
            ResetLayout();
        }

        protected override int GetLayoutableImageCount()
        {
            return _collageWrapper.GetLayoutableImageCount();
        }

        /// <summary>
        /// ページごとの画像のレイアウトを作成する。
        /// </summary>
        protected override BaseLayouter.PageLayoutData MakePageLayoutData(int pageIndex, bool isShuffleLayoutLandscape)
        {
            int firstImageIndex = GetPageFirstImageIndex(pageIndex);
            // The last index is inclusive; in the 22-image example, page 1 covers images 8 through
            // 14.
            int lastImageIndex = firstImageIndex + GetPageImageCount(pageIndex) - 1;

            // コラージュページを生成する。
            _collageWrapper.CreatePage(isShuffleLayoutLandscape, _pageWidth, _pageHeight);

            // 回転された状態の画像。
            // 画像のIDと画像が対応するように追加する。
            for (int index = firstImageIndex; index <= lastImageIndex; index++)
            {
                var image = GetImage(index);
                // The global image index serves as the collage id, which is how GetImageLayout
                // below finds the same image again.
                _collageWrapper.AddImageInfo(index, image);
            }

            var layoutDataList = new List<ImageLayoutData>();

            // コラージュライブラリが画像レイアウトを計算する。
            _collageWrapper.CalculateLayout();

            for (int index = firstImageIndex; index <= lastImageIndex; index++)
            {
                RectangleF rect;
                int angle;
                _collageWrapper.GetImageLayout(index, out rect, out angle);

                // コラージュレイアウトではトリミングエリアを個別に指定しないため、
                // BoundRect、TrimRect、ClipRect に同じ矩形を使う。

                var layoutData = new ImageLayoutData(GetImage(index), index - firstImageIndex + 1, rect, rect, rect, RectangleF.Empty, angle);
                // ImageIndex is 1-based within the page (index - firstImageIndex + 1), and collage
                // pages get no dot mask area.
                layoutDataList.Add(layoutData);
            }

            return new BaseLayouter.PageLayoutData(layoutDataList, isShuffleLayoutLandscape);
        }

        /// <summary>
        /// ページの先頭画像インデックスを取得する。
        /// </summary>
        /// <param name="pageIndex">ページインデックス(0始まり)</param>
        /// <returns></returns>
        private int GetPageFirstImageIndex(int pageIndex)
        {
            int images = GetImageCount();
            int pageCount = GetPageCount();
            if (pageIndex >= pageCount)
            {
                throw new ArgumentOutOfRangeException("pageIndex");
            }
            if (pageIndex == 0)
            {
                return 0;
            }

            // ページあたりのイメージ数を計算する。
            // 余りは先頭のページから１画像ずつ割り当てる。
            int page_images = images / pageCount;
            int reminds_images = images % pageCount;
            // Each page before this one that lies within the remainder gained one extra image, so
            // the offset counts at most reminds_images of them. In the 22-image example, page 2
            // starts at 7 * 2 + min(2, 1) = 15.
            int offset = Math.Min(pageIndex, reminds_images);

            return (page_images * pageIndex) + offset;
        }
    }
}
