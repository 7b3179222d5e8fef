namespace FENLEDEX.ViewModels.Pages
{
    /// <summary>
    /// KH2ndG 新ファームウェア取得ページ Step群
    /// </summary>
    public enum PrinterFirmupSteps
    {

        /// <summary>
        /// 推奨アップデート通知。
        /// Yesで、アップデートを行う
        /// </summary>
        Main,


        /// <summary>
        /// 推奨アップデート通知。
        /// Noで、スキップするバージョンを登録する。
        /// </summary>
        Changes,


        /// <summary>
        /// 推奨アップデート通知。
        /// </summary>
        Caution,


        /// <summary>
        /// ダウンロード開始合意
        /// </summary>
        Eula,


        /// <summary>
        /// ダウンロード
        /// </summary>
        Downloading,


        /// <summary>
        /// 反映するかのユーザーへの問い合わせ
        /// </summary>
        ConfirmTransfer,


        /// <summary>
        /// 反映
        /// </summary>
        Transferring,


        /// <summary>
        /// 反映にて完了画面を表示
        /// </summary>
        Completed,
    }
}
