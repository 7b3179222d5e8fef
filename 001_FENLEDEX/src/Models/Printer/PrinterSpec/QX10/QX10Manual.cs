/*
 * Defines a MenuIndex enum, nested in a static class, that numbers four manual menu entries from 0
 * to 3. Also defines a top-level TabPositionType enum for where a carousel view's tabs sit.
 */
using Xamarin.Forms;

namespace FENLEDEX.Models.Printer.PrinterSpec.QX10
{
    /// <summary>
    /// 説明書メインメニュー
    /// </summary>
    public static class QX10Manual
    {
        /// <summary>
        /// メニューのインデックス
        /// </summary>
        public enum MenuIndex
        {
            /// <summary>印刷用紙</summary>
            Paper = 0,

            /// <summary>インクタンク</summary>
            Ink = 1,

            /// <summary>印刷する</summary>
            Print = 2,

            /// <summary>充電する</summary>
            Charge = 3,
        }
    }



    /// <summary>
    /// カルーセルビューのタブ位置
    /// </summary>
    public enum TabPositionType
    {
        /// <summary>
        /// Bottom is 0, so an uninitialised TabPositionType value reads as Bottom.
        /// </summary>
        Bottom = 0,
        Top = 1,
        Left = 2,
        Right = 3,
    }
}
