using System;

namespace FENLEDEX.ViewModels.Pages
{
    /// <summary>
    /// 表示する表示領域
    /// </summary>
    public enum PrinterFirmupViewType
    {
        /// <summary>
        /// 通常
        /// </summary>
        Main,

        /// <summary>
        /// ラベル表示
        /// </summary>
        Label,


        /// <summary>
        /// WebView表示
        /// </summary>
        WebView,


        /// <summary>
        /// プログレス
        /// </summary>
        Progress,
    }
}
