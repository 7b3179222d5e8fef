/*
 * Wraps the platform Wi-Fi service obtained from the Xamarin.Forms DependencyService and adds
 * platform rules on top. Most methods pass straight through to that service. NeedsConnect decides
 * whether a connection is needed, and ConnectToWifiAsync disconnects after any failed attempt.
 * ConnectToWifiAsync passes a BSSID only on Android devices from other than the excluded
 * manufacturer. GetHostIpAddress reads the IPv4 address of the interface the service names.
 */
using System;
using System.Threading.Tasks;
using Xamarin.Forms;

using FENLEDEX.Library.Log;

namespace FENLEDEX.Models.Network
{
    public class Network
    {
        /// <summary>
        /// Manufacturer name compared case-insensitively in UseBssidForConnectPrinter; a match
        /// drops the BSSID from connection requests.
        /// </summary>
        private const string UseBssidExcludeManufaturer = "samsung";

        /// <summary>
        /// Resolved once when the instance is created and used by every method below.
        /// </summary>
        private IWifiConfig _wifiConfig = DependencyService.Get<IWifiConfig>();

        /// <summary>
        /// iOS14 LAN接続許可リクエスト送信処理
        /// </summary>
        /// <returns>送信結果</returns>
        public bool RequestLocalNetworkPermission(string ipAddress)
        {
            return _wifiConfig.RequestLocalNetworkPermission(ipAddress);
        }


        /// <summary>
        /// Wifiオン状態取得
        /// </summary>
        /// <returns>Wifiのオン/オフ状態(true:オン false:オフ)</returns>
        public bool IsEnableWifi()
        {
            return _wifiConfig.IsEnableWifi();
        }

        /// <summary>
        /// Wifi自動オン設定の有無取得
        /// </summary>
        /// <returns>true：設定している, false：設定していない</returns>
        public bool IsAutoEnableWifi()
        {
            return _wifiConfig.IsAutoEnableWifi();
        }

        /// <summary>
        /// パスワード変更後のWifiリセット設定の有無取得
        /// </summary>
        /// <returns>true：設定している, false：設定していない</returns>
        public bool IsNeedResetWifiAfterChangedPassword()
        {
            return _wifiConfig.IsNeedResetWifiAfterChangedPassword();
        }

        /// <summary>
        /// ネットワーク接続要求状態取得
        /// </summary>
        /// <param name="ssidName">SSID名</param>
        /// <returns>ネットワーク接続が必要かの判定結果</returns>
        public bool NeedsConnect(string ssidName)
        {
            // iOS always returns true. On Android, a null or empty SSID returns false, and
            // otherwise the result is true whenever the current SSID differs or is missing.
            bool isNeeds = false;

            if(Device.RuntimePlatform == Device.iOS)
            {
                // iOSは無条件でネットワーク接続許可要求を行う
                isNeeds = true;
            }
            else
            {
                // Android

                // 接続要求SSID名が指定されているか
                if(!string.IsNullOrEmpty(ssidName))
                {
                    // 現在接続中のSSIDと比較して接続不一致かを判定
                    isNeeds = !ssidName.Equals(GetSSID());
                }
            }

            return isNeeds;
        }

        /// <summary>
        /// Wifi接続
        /// </summary>
        /// <param name="ssidName">接続SSID名</param>
        /// <param name="passPhrase">接続パスワード</param>
        /// <param name="securityType">認証方式</param>
        /// <param name="bssidName">接続BSSID名</param>
        /// <returns>接続成否</returns>
        public async Task<ConnectToWifiResultType> ConnectToWifiAsync(string ssidName, string passPhrase, SecurityType securityType, string bssidName = null)
        {
            // The BSSID is forwarded only when UseBssidForConnectPrinter allows it; otherwise null
            // is passed.
            var result = await _wifiConfig.ConnectToWifiAsync(ssidName, passPhrase, securityType, UseBssidForConnectPrinter()?bssidName:null);
            if (result != ConnectToWifiResultType.Success)
            {
                // Any result other than Success triggers a disconnect from the requested SSID
                // before the result is returned.
                DisconnectFromWifi(ssidName);
            }

            return result;
        }

        /// <summary>
        /// Wifi切断
        /// </summary>
        /// <param name="ssidName">接続中のSSID</param>
        public void DisconnectFromWifi(string ssidName)
        {
            _wifiConfig.DisconnectFromWifi(ssidName);
        }

        /// <summary>
        /// Wifi切替中かどうかを取得する
        /// </summary>
        /// <returns>Wifi切替中かどうか</returns>
        public bool IsProcessingChangeWifi()
        {
            return _wifiConfig.IsProcessingChangeWifi();
        }

        /// <summary>
        /// Wifi切替をキャンセルする
        /// </summary>
        public void CancelChangingWifi()
        {
            _wifiConfig.CancelChangeWifi();
        }

        /// <summary>
        /// ネットワーク優先権をWifiに設定
        /// <remarks>
        /// Wifi上での作業中のみ実施する
        /// </remarks>
        /// </summary>
        public Task<bool> SetNetworkPriorityToWifi() {
            return _wifiConfig.SetNetworkPriorityToWifi();
        }

        /// <summary>
        /// ネットワーク優先権を標準に設定
        /// <remarks>
        /// Wifi以外での作業中のみ実施する
        /// </remarks>
        /// </summary>
        public Task<bool> SetNetworkPriorityToDefault()
        {
            return _wifiConfig.SetNetworkPriorityToDefault();
        }

        /// <summary>
        /// Returns the first IPv4 unicast address of the interface whose name matches the one the
        /// Wi-Fi service reports. It returns null when no name is reported or nothing matches.
        /// </summary>
        public string GetHostIpAddress()
        {
            string resultString = null;
            bool useFlag = false;
            var useInterfaceName = _wifiConfig.GetInterfaceName();

            if (!string.IsNullOrEmpty(useInterfaceName))
            {
                foreach (System.Net.NetworkInformation.NetworkInterface nw in System.Net.NetworkInformation.NetworkInterface.GetAllNetworkInterfaces())
                {
                    if (useInterfaceName.Equals(nw.Name))
                    {
                        // Interfaces of other types are skipped even when the name matches.
                        if (nw.NetworkInterfaceType == System.Net.NetworkInformation.NetworkInterfaceType.Ethernet
                            || nw.NetworkInterfaceType == System.Net.NetworkInformation.NetworkInterfaceType.Wireless80211)
                        {
                            foreach (System.Net.NetworkInformation.UnicastIPAddressInformation ip in nw.GetIPProperties().UnicastAddresses)
                            {
                                if (ip.Address.AddressFamily == System.Net.Sockets.AddressFamily.InterNetwork)
                                {
                                    resultString = ip.Address.ToString();
                                    useFlag = true;
                                    break;
                                }
                            }
                        }
                    }

                    // The inner break leaves only the address loop, so useFlag stops the interface
                    // loop once an address is found.
                    if(useFlag)
                    {
                        break;
                    }
                }
            }

            return resultString;
        }

        /// <summary>
        /// WPA3がサポートされているか
        /// </summary>
        public bool IsSupportedWPA3()
        {
            return _wifiConfig.IsSupportedWPA3();
        }

        //プライベート
        /// <summary>
        /// 接続中のSSID名取得
        /// </summary>
        /// <returns>接続中のSSID名</returns>
        private string GetSSID()
        {
            return _wifiConfig.GetSSID();
        }

        /// <summary>
        /// 接続でBSSIDを使用するかどうかを判定
        /// </summary>
        private bool UseBssidForConnectPrinter()
        {
            // Ends true only on Android with a manufacturer other than the excluded name; every
            // iOS device gets false.
            bool useBssid = true;

            if (Device.RuntimePlatform == Device.Android) // androidの時のみチェック
            {
                // サムスンがmanufacturerの場合BSSIDを無視する
                if (String.Compare(UseBssidExcludeManufaturer, Xamarin.Essentials.DeviceInfo.Manufacturer, true) == 0)
                {
                    useBssid = false;
                }
            }
            else
            {
                //BSSIDを使用するかのロジックは、androidのみ
                useBssid = false;
            }

            return useBssid;
        }
    }
}
