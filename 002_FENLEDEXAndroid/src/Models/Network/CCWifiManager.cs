/*
 * Joins a given Wi-Fi network through the legacy WifiManager configuration API and waits until the
 * device reaches it. ConnectWifiAsync registers a receiver for Wi-Fi state, scan and network
 * broadcasts and stores a new configuration for the SSID. It disables all configured networks,
 * enables only the target and starts a scan. It then waits on a completion source that
 * OnReceiveWifiBroadcast completes once an IP address is assigned and the connected SSID matches.
 * _isRequested gates that check until the configuration has been added. FinishWifi undoes the
 * setup, and GetSSID serves other callers as a one-shot SSID reader.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Net.Wifi;
using FENLEDEX.Library.Log;
using WeakReference = System.WeakReference;

namespace FENLEDEX.Android.Models.Network
{
    public class CCWifiManager : IDisposable
    {
        #region Private-Member-Vars
        WeakReference<Activity> _activity;
        public Activity CurrentActivity
        {
            get
            {
                Activity target = null;
                _activity?.TryGetTarget(out target);
                return target;
            }
        }

        /// <summary>
        /// Broadcast actions the receiver listens for; any of them triggers the same connection
        /// check.
        /// </summary>
        const string NotifyTypeWifiStateChanged = "android.net.wifi.WIFI_STATE_CHANGED";
        const string NotifyTypeNetworkStateChanged = "android.net.wifi.STATE_CHANGE";
        const string NotifyTypeScanResultsAvailable = "android.net.wifi.SCAN_RESULTS";
        const string NotifyTypeWifiApStateChanged = "android.net.wifi.WIFI_AP_STATE_CHANGED";
        /// <summary>
        /// Pause in ms that ConnectWifiAsync may add after a successful connection.
        /// </summary>
        const int LollipopStabilitySleepTime = 3 * 1000;
        /// <summary>
        /// The platform keeps SSIDs and passphrases wrapped in double quotes, so this is added when
        /// writing and stripped when reading.
        /// </summary>
        const string EnclosingCharacter = "\"";
        /// <summary>
        /// Read once per instance from the running OS version; they select the version-specific
        /// steps in SetWifiConfig and FinishWifi.
        /// </summary>
        readonly bool _isSupportLollipop = global::Android.OS.Build.VERSION.SdkInt >= global::Android.OS.BuildVersionCodes.Lollipop;
        readonly bool _isSupportMashmarrow = global::Android.OS.Build.VERSION.SdkInt >= global::Android.OS.BuildVersionCodes.M;
        WifiManager _wifiManager;
        WifiConfiguration _wifiConfiguration;
        CCWifiConnectToData _wifiConnectToData;
        /// <summary>
        /// Last IP-assigned state, refreshed on each relevant broadcast while a request is pending.
        /// </summary>
        bool _isIpAddrAssigned;
        TaskCompletionSource<bool> _completionSource;
        CancellationTokenSource _cancellation;
        /// <summary>
        /// True from the AddNetwork call until the wait ends; while it is false,
        /// OnReceiveWifiBroadcast ignores broadcasts.
        /// </summary>
        bool _isRequested;
        #endregion

        #region Public-Methods
        /// <summary>
        /// 構築子
        /// </summary>
        /// <param name="activity"></param>
        public CCWifiManager(Activity activity)
        {
            _activity = new WeakReference<Activity>(activity);
            // Uses the activity directly, so a null activity throws here rather than later.
            _wifiManager = (WifiManager)(activity.GetSystemService(Context.WifiService));
        }

        /// <summary>
        /// DISPOSE
        /// </summary>
        public void Dispose()
        {
            _activity = null;
            _wifiManager = null;
            _cancellation?.Dispose();
            _cancellation = null;
        }
        #endregion

        #region Public-Methods

        public string GetSSID()
        {
            string ssid = null;
            // An IpAddress of 0 means no address yet, so an SSID is returned only once the device
            // has an address, and null otherwise; the quotes the platform adds are stripped.
            var info = _wifiManager.ConnectionInfo;
            if ((info != null) && (info.IpAddress != 0))
            {
                ssid = RemoveEnclosingCharacter(info.SSID);
            }

            return ssid;
        }

        /// <summary>
        /// Wifiが有効設定かどうか
        /// </summary>
        /// <returns></returns>
        public bool IsEnableWifi()
        {
            return _wifiManager.IsWifiEnabled;
        }

        /// <summary>
        /// Wifi設定を有効設定を行う
        /// </summary>
        /// <returns></returns>
        public async Task EnableWifiAsync()
        {
            // Asks for Wi-Fi on and then spins on the thread pool, returning only once
            // IsWifiEnabled reports true.
            _wifiManager.SetWifiEnabled(true);
            await Task.Run(() =>
            {
                do
                {
                    // nop
                } while (_wifiManager.IsWifiEnabled == false);
            });
        }

        /// <summary>
        /// 指定のWiFiに接続する
        /// </summary>
        public async Task<bool> ConnectWifiAsync(CCWifiConnectToData wifiConnectToData)
        {
            // Cleared first so that broadcasts reaching the receiver registered below do nothing
            // until SetWifiConfig has added the network.
            _isRequested = false;
            _wifiConnectToData = null;
            var ret = false;

            if ((wifiConnectToData == null) || (_wifiManager == null))
            {
                return false;
            }

            _cancellation = new CancellationTokenSource();
            var cahcelToken = _cancellation.Token;

            using (var receiver = new CCWifiBroadcastReceiver())
            {
                receiver.OnReceiveWifiBroadcast += OnReceiveWifiBroadcast;
                using (var filter = new IntentFilter())
                {
                    filter.AddAction(NotifyTypeNetworkStateChanged);
                    filter.AddAction(NotifyTypeScanResultsAvailable);
                    filter.AddAction(NotifyTypeWifiStateChanged);
                    filter.AddAction(NotifyTypeWifiApStateChanged);
                    // Registered before the request so no state broadcast is missed; if the
                    // activity is gone nothing is registered, and only CancelConnectWifi can end
                    // the wait.
                    CurrentActivity?.RegisterReceiver(receiver, filter);
                }
                _wifiConnectToData = wifiConnectToData;
                ret = await Task.Run(async () =>
                {
                    var isCompletion = false;
                    // Created before the network is added so that a broadcast completing the wait
                    // at once finds it.
                    _completionSource = new TaskCompletionSource<bool>();

                    // The attempt ends here when the configuration could not be stored.
                    if (!SetWifiInfo2Device(wifiConnectToData))
                    {
                        _isRequested = false;
                        _completionSource = null;
                        return false;
                    }

                    // These checks between steps let CancelConnectWifi stop the attempt before the
                    // next platform call.
                    if (cahcelToken.IsCancellationRequested)
                    {
                        return false;
                    }

                    // Enables only the target network, disabling the others, and reassociates.
                    ValidateHandoverInfo();

                    if (cahcelToken.IsCancellationRequested)
                    {
                        return false;
                    }

                    // The scan and the state changes that follow raise the broadcasts that drive
                    // OnReceiveWifiBroadcast.
                    _wifiManager.StartScan();

                    // Has no timeout: it completes true from OnReceiveWifiBroadcast or false from
                    // CancelConnectWifi.
                    isCompletion = await _completionSource.Task;
                    _isRequested = false;
                    _completionSource = null;

                    if (isCompletion)
                    {
                        if ((global::Android.OS.Build.VERSION.SdkInt >= global::Android.OS.BuildVersionCodes.Lollipop) ||
                            (global::Android.OS.Build.VERSION.SdkInt <= global::Android.OS.BuildVersionCodes.M))
                        {
                            await Task.Delay(LollipopStabilitySleepTime);
                        }
                    }

                    return isCompletion;
                }, cahcelToken);
                CurrentActivity?.UnregisterReceiver(receiver);
                receiver.OnReceiveWifiBroadcast -= OnReceiveWifiBroadcast;
            }

            return ret;
        }

        /// <summary>
        /// WiFi接続処理をキャンセルする
        /// </summary>
        public void CancelConnectWifi()
        {
            _cancellation?.Cancel();
            // TrySetResult does nothing on a wait that has already completed, and ?. does nothing
            // when no wait is pending.
            _completionSource?.TrySetResult(false);
        }

        /// <summary>
        /// Reverses the setup of ConnectWifiAsync. It re-enables every configured network without
        /// forcing a switch and rewrites non-enterprise configurations on Lollipop and later. It
        /// then removes the configuration stored for ssid, toggles Wi-Fi on API 21-22 only, and
        /// reassociates on Marshmallow and later.
        /// </summary>
        public void FinishWifi(string ssid)
        {
            EnableAllConfigureNetworks();
            if (_isSupportLollipop)
            {
                UpdateNetwork();
            }
            var removeWiconfig = IsExistSameSSIDInConfigureNetworks(ssid);
            RemoveNetwork(removeWiconfig);
            if (_isSupportLollipop && !_isSupportMashmarrow && _wifiManager.IsWifiEnabled)
            {
                DoWifiOffOn();
            }
            if (_isSupportMashmarrow)
            {
                _wifiManager.Reassociate();
            }
        }

        #endregion

        #region Private-Methods
        private string RemoveBothEndsDoubleQuotation(string ssid)
        {
            string normalizedSsid = null;
            if (ssid != null)
            {
                // Replace removes every quote character, not just those at the two ends.
                normalizedSsid = ssid.Replace(EnclosingCharacter, string.Empty);
            }

            return normalizedSsid;
        }

        /// <summary>
        /// Fails when the configuration cannot be stored. Otherwise every configured network, the
        /// new one included, is enabled and then disabled, and stays disabled until
        /// ValidateHandoverInfo enables the target.
        /// </summary>
        private bool SetWifiInfo2Device(CCWifiConnectToData handoverData)
        {
            var ssid = handoverData.Ssid;
            var passphrase = handoverData.Key;
            _wifiConfiguration = SetWifiConfig(ssid, passphrase);
            if (_wifiConfiguration == null)
            {
                return false;
            }
            EnableAllConfigureNetworks();
            DisableAllConfigureNetworks();
            return true;
        }

        private WifiConfiguration SetWifiConfig(string ssid, string networkKey)
        {
            if (_wifiManager == null)
            {
                return null;
            }

            // Any existing entry with the same SSID is removed first; if the platform refuses, the
            // attempt fails with null.
            var existWiconfig = IsExistSameSSIDInConfigureNetworks(ssid);
            if (existWiconfig != null)
            {
                if (!_wifiManager.RemoveNetwork(existWiconfig.NetworkId))
                {
                    return null;
                }
            }

            // On API 21-22 Wi-Fi is switched off and on before the new entry is added.
            if (_isSupportLollipop && !_isSupportMashmarrow)
            {
                DoWifiOffOn();
            }

            var wicon = MakeWifiConfig(ssid, networkKey);
            wicon.NetworkId = _wifiManager.AddNetwork(wicon);
            // Set before the NetworkId check, so broadcasts are evaluated from here on; after a
            // failed add ConnectWifiAsync resets it to false.
            _isRequested = true;
            _wifiManager.SaveConfiguration();

            // A negative id means AddNetwork failed.
            if (wicon.NetworkId < 0)
            {
                return null;
            }

            return wicon;
        }

        /// <summary>
        /// Returns the first configured network whose unquoted SSID equals ssid exactly
        /// (case-sensitive), or null.
        /// </summary>
        private WifiConfiguration IsExistSameSSIDInConfigureNetworks(string ssid)
        {
            var netlist = _wifiManager.ConfiguredNetworks;
            if (netlist == null)
            {
                return null;
            }

            foreach (var net in netlist)
            {
                if ((net.Ssid != null) && (RemoveBothEndsDoubleQuotation(net.Ssid).Equals(ssid)))
                {
                    return net;
                }
            }

            return null;
        }

        private WifiConfiguration MakeWifiConfig(string ssid, string networkKey)
        {
            var wifiConfiguration = new WifiConfiguration();
            var key = networkKey;
            // A 64-character key is taken as a raw hex PSK and stored unchanged; shorter keys are
            // passphrases and get quotes, so an 8-character key is stored as 10 characters.
            if (key.Length < 64)
            {
                key = EnclosingCharacter + key + EnclosingCharacter;
            }

            // ネットワークの鍵情報
            wifiConfiguration.PreSharedKey = key;

            // 認証方式
            wifiConfiguration.AllowedKeyManagement.Set(1);

            // SSID
            wifiConfiguration.Ssid = EnclosingCharacter + ssid + EnclosingCharacter;

            // GroupCipher
            // WEP40
            wifiConfiguration.AllowedGroupCiphers.Set(0);
            // WEP104
            wifiConfiguration.AllowedGroupCiphers.Set(1);
            // TKIP
            wifiConfiguration.AllowedGroupCiphers.Set(2);
            // CCMP
            wifiConfiguration.AllowedGroupCiphers.Set(3);

            // PairwiseCipher
            // TKIP
            wifiConfiguration.AllowedPairwiseCiphers.Set(1);
            // CCMP
            wifiConfiguration.AllowedPairwiseCiphers.Set(2);

            // Protocol
            // WPA
            wifiConfiguration.AllowedProtocols.Set(0);
            // RSN
            wifiConfiguration.AllowedProtocols.Set(1);
            return wifiConfiguration;
        }

        private void DisableAllConfigureNetworks()
        {
            if (_wifiManager == null)
            {
                return;
            }

            var netlist = _wifiManager.ConfiguredNetworks;
            if (netlist == null)
            {
                return;
            }

            foreach (var net in netlist)
            {
                _wifiManager.DisableNetwork(net.NetworkId);
            }
        }

        /// <summary>
        /// EnableNetwork with true disables every other network, then Reassociate asks to connect;
        /// it returns false when no configuration is stored or enabling fails.
        /// </summary>
        private bool ValidateHandoverInfo()
        {
            if (_wifiConfiguration == null)
            {
                return false;
            }

            if (!_wifiManager.EnableNetwork(_wifiConfiguration.NetworkId, true))
            {
                return false;
            }

            _wifiManager.Reassociate();
            return true;
        }

        /// <summary>
        /// Spins without delay until the platform reports Wi-Fi off, then again until it reports
        /// Wi-Fi on, blocking the calling thread for the whole toggle.
        /// </summary>
        private void DoWifiOffOn()
        {
            _wifiManager.SetWifiEnabled(false);
            do
            {
                // nop
            } while (_wifiManager.IsWifiEnabled);
            _wifiManager.SetWifiEnabled(true);
            do
            {
                // nop
            } while (_wifiManager.IsWifiEnabled == false);
        }

        private void EnableAllConfigureNetworks()
        {
            if (_wifiManager == null)
            {
                return;
            }
            var netlist = _wifiManager.ConfiguredNetworks;
            if (netlist == null)
            {
                return;
            }

            foreach (var net in netlist)
            {
                // false leaves the other networks enabled, so the platform may pick any of them.
                _wifiManager.EnableNetwork(net.NetworkId, false);
            }
        }

        /// <summary>
        /// Only while _isRequested is true, any of the four actions runs the check, and the wait
        /// completes true once an address is assigned and the connected SSID equals the requested
        /// one. TrySetResult ignores repeats.
        /// </summary>
        private void OnReceiveWifiBroadcast(object sender, CCWifiBroadcastReceiveEventArgs args)
        {
            DebugLog.Info(this, args.Intent.ToString());
            var action = args.Intent.Action;
            if ((action == NotifyTypeNetworkStateChanged) || (action == NotifyTypeScanResultsAvailable) ||
                (action == NotifyTypeWifiStateChanged) || (action == NotifyTypeWifiApStateChanged))
            {
                if (_isRequested)
                {
                    // Called to refresh _isIpAddrAssigned, which IsPrinterApConnected reads next.
                    IsWifiStatusChanged();
                    if (IsPrinterApConnected())
                    {
                        _completionSource?.TrySetResult(true);
                    }
                }
            }
        }

        private bool IsPrinterApConnected()
        {
            if (_isIpAddrAssigned && IsPrinterAp())
            {
                return true;
            }
            return false;
        }

        private bool IsPrinterAp()
        {
            if (_wifiManager == null)
            {
                return false;
            }

            var wifiInfo = _wifiManager.ConnectionInfo;
            if (wifiInfo == null)
            {
                return false;
            }

            var connectedSSID = wifiInfo.SSID;
            if (connectedSSID == null)
            {
                return false;
            }

            // Compared unquoted, exactly and case-sensitively, with the requested SSID.
            connectedSSID = RemoveBothEndsDoubleQuotation(connectedSSID);
            if (_wifiConnectToData == null)
            {
                return false;
            }

            DebugLog.Info(this, "Now SSID = " + connectedSSID);
            var handoverSSID = _wifiConnectToData.Ssid;
            if (connectedSSID.Equals(handoverSSID))
            {
                return true;
            }

            return false;
        }

        private bool IsWifiStatusChanged()
        {
            // Stores the new IP-assigned state and returns whether it changed since the previous
            // broadcast.
            var tempFlag = _isIpAddrAssigned;
            _isIpAddrAssigned = false;
            _isIpAddrAssigned = IsIpAddrAssigned();
            DebugLog.Info(this, "_isIpAddrAssigned = " + string.Format("{0}", _isIpAddrAssigned));
            if (_isIpAddrAssigned != tempFlag)
            {
                return true;
            }
            return false;
        }

        private bool IsIpAddrAssigned()
        {
            if (_wifiManager == null)
            {
                return false;
            }

            if (_wifiManager.IsWifiEnabled)
            {
                var wifiInfo = _wifiManager.ConnectionInfo;
                if (wifiInfo != null)
                {
                    var ipAddr = wifiInfo.IpAddress;
                    // IpAddress holds the first octet in its low byte, so 0x0101A8C0 logs as
                    // 192.168.1.1.
                    DebugLog.Info(this, "IP Adrress : " + string.Format("{0}.{1}.{2}.{3}", ipAddr & 0xff, (ipAddr >> 8) & 0xff, (ipAddr >> 16) & 0xff, (ipAddr >> 24) & 0xff));
                }

                if ((wifiInfo != null) && (wifiInfo.IpAddress != 0))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Finds isWifiApEnabled by reflection on the Java class and invokes it; the result is
        /// false if the method is missing or the call throws.
        /// </summary>
        private bool IsValidWIfiTethering()
        {
            var isValid = false;
            var methods = _wifiManager.Class.GetMethods();
            foreach (var method in methods)
            {
                if (method.Name.Equals("isWifiApEnabled"))
                {
                    try
                    {
                        isValid = (bool)method.Invoke(_wifiManager);
                        DebugLog.Info(this, "isWifiApEnabled = " + string.Format("{0}", isValid));
                    }
                    catch (Exception e)
                    {
                        DebugLog.Error(this, e);
                    }
                }
            }

            return isValid;
        }

        /// <summary>
        /// Writes each configuration back except enterprise ones; a failure on one entry is logged
        /// and the loop carries on.
        /// </summary>
        private void UpdateNetwork()
        {
            var netlist = _wifiManager.ConfiguredNetworks;
            if (netlist != null)
            {
                foreach (var net in netlist)
                {
                    try
                    {
                        if (!net.AllowedKeyManagement.Get(2) && !net.AllowedKeyManagement.Get(3)) // not WPA_EAP or IEEE8021X
                        {
                            _wifiManager.UpdateNetwork(net);
                        }
                    }
                    catch (Exception e)
                    {
                        DebugLog.Error(this, e);
                    }
                }
            }
        }

        /// <summary>
        /// SaveConfiguration persists the removal; for null, meaning no entry was found, nothing
        /// happens.
        /// </summary>
        private void RemoveNetwork(WifiConfiguration wicon)
        {
            if (wicon != null)
            {
                _wifiManager.RemoveNetwork(wicon.NetworkId);
                _wifiManager.SaveConfiguration();
            }
        }

        /// <summary>
        /// Does the same as RemoveBothEndsDoubleQuotation but is public and static.
        /// </summary>
        public static string RemoveEnclosingCharacter(string enclosingValue)
        {
            string normalizedValue = null;
            if (enclosingValue != null)
            {
                normalizedValue = enclosingValue.Replace(EnclosingCharacter, string.Empty);
            }
            return normalizedValue;
        }
        #endregion
    }
}
