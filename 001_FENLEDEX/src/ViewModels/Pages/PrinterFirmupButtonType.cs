namespace FENLEDEX.ViewModels.Pages
{
    /// <summary>
    /// 表示するボタン群の種別
    /// </summary>
    public enum PrinterFirmupButtonType
    {
        /// <summary>
        ///  非表示
        /// </summary>
        None,

        /// <summary>
        /// ダウンロードキャンセル
        /// </summary>
        DownloadCancel,


        /// <summary>
        /// 賛同しない、賛同する（EULA専用）
        /// </summary>
        AgreeDisagree,

        /// <summary>
        /// OK
        /// </summary>
        OK,

        /// <summary>
        /// Cancel
        /// </summary>
        Cancel,

        /// <summary>
        /// Next
        /// </summary>
        Next,

        /// <summary>
        /// OK, Cancelで押下不可にする制御用
        /// </summary>
        OKCancel
    }
}
