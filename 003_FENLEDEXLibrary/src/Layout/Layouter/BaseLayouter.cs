/*
 * Shared page bookkeeping for the layouters: it keeps the image list and one cached layout slot
 * per page, and leaves the per-page counts and geometry to subclasses. SetImageList fixes the page
 * count from GetLayoutableImageCount and fills every slot with null. GetPageImageLayoutData then
 * builds a page through MakePageLayoutData only when its slot is empty or was built for the other
 * shuffle orientation. ResetLayout empties the slots but keeps the page count, while ClearData
 * drops everything, so SetImageList must run again before any page can be read.
 */
using System.Collections.Generic;
using FENLEDEX.Library.Common;

namespace FENLEDEX.Library.Layout.Layouter
{
    internal abstract class BaseLayouter : ILayouter
    {
        /// <summary>
        /// レイアウト上余る分の空白部分のレイアウト作成の為、
        /// 余る数分だけ追加するための空のイメージ
        /// </summary>
        protected IBaseImage _emptyImageTemplate;

        private List<IBaseImage> _images = new List<IBaseImage>();
        private List<PageLayoutData> _pageLayoutList = new List<PageLayoutData>();

        /// <summary>
        /// Holds one built page together with the orientation flag it was built for.
        /// GetPageImageLayoutData compares that flag to decide whether the cached page is still
        /// valid.
        /// </summary>
        protected class PageLayoutData
        {
            public ICollection<ImageLayoutData> LayoutDataList { get; private set; }
            public bool IsShuffleLayoutLandscape { get; private set; }

            public PageLayoutData(ICollection<ImageLayoutData> layoutDataList, bool isShuffleLayoutLandscape = false)
            {
                this.IsShuffleLayoutLandscape = isShuffleLayoutLandscape;
                this.LayoutDataList = layoutDataList;
            }
        }

        // ページインデックスに該当する画像配置の数
        public abstract int GetPageImageCount(int pageIndex);

        /// <summary>
        /// 1ページに配置可能な画像数を取得する。
        /// </summary>
        /// <returns></returns>
        protected abstract int GetLayoutableImageCount();

        /// <summary>
        /// ページごとの画像のレイアウトを作成する。
        /// </summary>
        protected abstract PageLayoutData MakePageLayoutData(int pageIndex, bool isShuffleLayoutLandscape);

        /// <summary>
        /// レイアウトを解除し、ILayouter用のメソッドを使用する前の状態に戻るメソッド。
        /// </summary>
        public void ClearData()
        {
            _images.Clear();
            _pageLayoutList.Clear();
        }

        /// <summary>
        /// 画像リストをセットする。
        /// </summary>
        /// <param name="images">画像リスト</param>
        public void SetImageList(IEnumerable<IBaseImage> images)
        {
            try
            {
                if (images == null)
                {
                    throw new System.ArgumentNullException("images");
                }

                _images.Clear();
                _images.AddRange(images);

                _pageLayoutList.Clear();

                int images_per_page = GetLayoutableImageCount();
                // Ceiling division: 10 images at 4 per page give (10 + 3) / 4 = 3 pages, and an
                // empty list gives 0 pages.
                int pageCount = (_images.Count + images_per_page - 1) / images_per_page;
                for (int page = 0; page < pageCount; page++)
                {
                    _pageLayoutList.Add(null); // 計算は遅延する。
                }
            }
            catch (System.Exception)
            {
                // Any failure, including the null-argument case, clears both the images and the
                // pages. A failed call therefore also discards the list set by an earlier call,
                // rather than leaving it half replaced.
                ClearData();
                throw;
            }
        }

        /// <summary>
        /// 作成したページ数を返す。
        /// </summary>
        /// <returns></returns>
        public int GetPageCount()
        {
            return _pageLayoutList.Count;
        }

        /// <summary>
        /// ページの画像レイアウトデータを返す。
        /// </summary>
        /// <param name="pageIndex">ページのインデックス（０始まり）</param>
        /// <returns></returns>
        public ICollection<ImageLayoutData> GetPageImageLayoutData(int pageIndex, bool isShuffleLayoutLandscape = false)
        {
            // Pages are 0-based. With no images there are no pages, so every index throws.
            if (pageIndex < 0 || pageIndex >= GetPageCount())
            {
                throw new System.ArgumentOutOfRangeException("pageIndex");
            }

            // ページ等の画像サイズの変更により
            // シャッフルレイアウトの縦横が変化するため、再計算させる。
            if (_pageLayoutList[pageIndex] == null || isShuffleLayoutLandscape != _pageLayoutList[pageIndex].IsShuffleLayoutLandscape)
            {
                // The rebuilt page replaces the cache entry, so later calls with the same flag
                // return this same collection instance.
                _pageLayoutList[pageIndex] = MakePageLayoutData(pageIndex, isShuffleLayoutLandscape);
            }
            return _pageLayoutList[pageIndex].LayoutDataList;
        }

        /// <summary>
        /// レイアウト調整用の空白画像を渡すメソッド。
        /// 余白部分のデザイン等を作成する際は、この用意した空白画像に対して行う。
        /// </summary>
        /// <param name="EmptyImageTemplate">置換対象の空のイメージ</param>
        public void SetEmptyImageTemplate(IBaseImage EmptyImageTemplate)
        {
            _emptyImageTemplate = EmptyImageTemplate;
        }

        /// <summary>
        /// すべての画像数を取得する。
        /// </summary>
        /// <returns></returns>
        protected int GetImageCount()
        {
            return _images.Count;
        }

        /// <summary>
        /// 指定インデックスの画像を返す。
        /// </summary>
        /// <param name="index">インデックス</param>
        /// <returns></returns>
        protected IBaseImage GetImage(int index)
        {
            return _images[index];
        }

        /// <summary>
        /// レイアウトを再計算させる。
        /// </summary>
        protected void ResetLayout()
        {
            // Only the cached layouts are discarded; the image list and page count stay. The next
            // read of each page rebuilds it from the current images.
            for (int i = 0; i < _pageLayoutList.Count; i++)
            {
                _pageLayoutList[i] = null;
            }
        }
    }
}
