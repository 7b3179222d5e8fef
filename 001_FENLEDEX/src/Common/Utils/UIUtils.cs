/*
 * Screen helpers: device checks go through the IUIInfo dependency service and fall back to phone
 * and scale 1 when none is registered, arrow opacities for a horizontal scroller come from its
 * widths and offset, and collections are emptied one item at a time.
 */
using System;
using System.Collections.ObjectModel;
using Xamarin.Forms;

namespace FENLEDEX.Common
{
    /// <summary>
    /// 画面まわりの共通処理（端末依存部分は IUIInfo を使う）
    /// </summary>
    public static partial class UIUtils
    {
        /// <summary>
        /// 1度あたりのラジアン
        /// </summary>
        public const double RadianDegree = Math.PI / 180.0;

        /// <summary>
        /// タブレットかどうか（サービスが無いときは false）
        /// </summary>
        public static bool IsTablet()
        {
            return DependencyService.Get<IUIInfo>()?.IsTablet() ?? false;
        }

        /// <summary>
        /// 画面の拡大率（サービスが無いときは 1）
        /// </summary>
        public static float ScreenScale()
        {
            return DependencyService.Get<IUIInfo>()?.ScreenScale() ?? 1f;
        }

        /// <summary>
        /// 横スクロールの左右矢印の不透明度を求める
        /// </summary>
        /// <param name="gridWidth">表示領域の幅</param>
        /// <param name="contentWidth">スクロール内容の幅</param>
        /// <param name="viewWidth">スクロールビューの幅</param>
        /// <param name="scrollX">スクロール位置</param>
        /// <returns>(左矢印, 右矢印)：スクロールできる向きは 1、できない向きは 0</returns>
        public static (double left, double right) OpacityScrollEffect(double gridWidth, double contentWidth, double viewWidth, double scrollX)
        {
            // 内容が表示領域に収まるときはどちらにもスクロールできない
            if (contentWidth <= gridWidth || contentWidth <= viewWidth)
            {
                // Both arrows stay hidden here, whatever scrollX is.
                return (0, 0);
            }

            double left = scrollX > 0 ? 1 : 0;
            // For content 500, view 200 and scrollX 300: 300 + 200 is not below 500, so the right
            // arrow hides at the end.
            double right = scrollX + viewWidth < contentWidth ? 1 : 0;
            return (left, right);
        }

        /// <summary>
        /// コレクションの要素を1件ずつ削除する（Reset ではなく Remove を通知する）
        /// </summary>
        public static void RemoveAll<T>(ObservableCollection<T> collection)
        {
            if (collection == null)
            {
                return;
            }

            while (collection.Count > 0)
            {
                // Taking the last item each time shifts no others, and every removal raises its
                // own Remove event.
                collection.RemoveAt(collection.Count - 1);
            }
        }
    }
}
