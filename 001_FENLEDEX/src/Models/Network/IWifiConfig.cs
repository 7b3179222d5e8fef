using System.Threading.Tasks;

namespace FENLEDEX.Models.Network
{
    /// <summary>
    /// Platform Wi-Fi control used to join the printer's network. OS-version differences stay
    /// inside the implementation: RequestLocalNetworkPermission returns true where no prompt is
    /// needed, and IsNeedResetWifiAfterChangedPassword is true below Android 8.0. GetSSID may
    /// return empty or null when the OS withholds the SSID, so test for both. ConnectToWifiAsync
    /// reports Canceled and LocalNetworkDenied apart from Faild, so callers can react to each case.
    /// </summary>
    public interface IWifiConfig
    {
        /// <summary>
        /// ローカルネットワークの使用承認を得る
        /// </summary>
        /// <returns>本テーブル許可の成否</returns>
        /// <remarks>iOS14未満、またはAndroidの場合は照会不要であるため、trueを返却する</remarks>
        bool RequestLocalNetworkPermission(string ipAddress);

        /// <summary>
        /// Wifi接続のSSIDを取得する（OSよりSSIDを取得不可時は、空ないしnullを返却する）
        /// </summary>
        /// <returns>Wifi接続のSSID</returns>
        string GetSSID();

        /// <summary>
        /// Wifi接続の許可確認
        /// </summary>
        /// <returns>Wifi接続の可否</returns>
        bool IsEnableWifi();

        /// <summary>
        /// Wifi切替時、デバイス側にて切替承認ダイアログを自動表示可能かの確認（Android前提）
        /// </summary>
        /// <returns>Wifi切替時、デバイス側にて切替承認ダイアログを自動表示可能か（true:表示可、false:表示不可）</returns>
        bool IsAutoEnableWifi();

        /// <summary>
        /// OSにより、パスワード変更後にWifi再接続を強制させられるか
        /// </summary>
        /// <returns>パスワード変更後にWifi再接続を強制させられるか（android8.0未満true, Android8.0以上false）</returns>
        bool IsNeedResetWifiAfterChangedPassword();

        /// <summary>
        /// プリンタのWiFiへ接続する（非同期）
        /// </summary>
        /// <param name="ssidName">接続するSSID名</param>
        /// <param name="passPhrase">接続パスワード</param>
        /// <param name="securityType">暗号化方式</param>
        /// <param name="bssidName">接続するBSSID名</param>
        Task<ConnectToWifiResultType> ConnectToWifiAsync(string ssidName, string passPhrase, SecurityType securityType, string bssidName);

        /// <summary>
        /// プリンタのWiFiへの接続を終了する
        /// </summary>
        /// <param name="ssidName">終了するSSID名</param>
        void DisconnectFromWifi(string ssidName);

        /// <summary>
        /// プリンタのWifi切替が中断されたか確認する
        /// </summary>
        bool IsProcessingChangeWifi();

        /// <summary>
        /// プリンタのWifi切替を中断する
        /// </summary>
        void CancelChangeWifi();

        /// <summary>
        /// プリンタのWifi接続終了後、設定情報にてWifi接続を優先する設定とする
        /// </summary>
        Task<bool> SetNetworkPriorityToWifi();

        /// <summary>
        /// プリンタのWifi接続終了後、設定情報にてWifi接続を優先しない設定とする
        /// </summary>
        Task<bool> SetNetworkPriorityToDefault();

        /// <summary>
        /// Wifiのインターフェース名を取得する
        /// </summary>
        string GetInterfaceName();

        /// <summary>
        /// WPA3対応をのサポートを確認
        /// </summary>
        bool IsSupportedWPA3();
    }
}
