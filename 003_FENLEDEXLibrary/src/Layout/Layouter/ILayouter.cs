using System.Collections.Generic;
using FENLEDEX.Library.Common;

namespace FENLEDEX.Library.Layout.Layouter
{
    /// <summary>
    /// Page indexes are zero-based up to GetPageCount minus one.
    /// </summary>
    internal interface ILayouter
    {
        /// <summary>
        /// 全ページ数を返す
        /// </summary>
        int GetPageCount();
        /// <summary>
        /// 指定したページ数の情報を返す
        /// </summary>
        int GetPageImageCount(int pageIndex);
        /// <summary>
        /// レイアウト情報を初期化する
        /// </summary>
        void ClearData();
        /// <summary>
        /// レイアウト対象の画像を登録する
        /// </summary>
        void SetImageList(IEnumerable<IBaseImage> images);
        /// <summary>
        /// ページ番号から画像位置を計算して、画像位置情報、及び画像のサイズ情報を返す
        /// </summary>
        ICollection<ImageLayoutData> GetPageImageLayoutData(int pageIndex, bool isShuffleLayoutLandscape = false);
        /// <summary>
        /// テンプレートに見立てた画像を挿入
        /// </summary>
        void SetEmptyImageTemplate(IBaseImage EmptyImage);
    }
}
