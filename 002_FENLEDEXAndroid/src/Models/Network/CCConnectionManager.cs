/*
 * Connects the process to Wi-Fi through ConnectivityManager network requests and binds the process
 * to the network that results, so its traffic goes there. ChangeWifiAsync requests one SSID, with
 * an optional BSSID and passphrase. It then waits on a static TaskCompletionSource, which the
 * OnWifi* handlers complete after confirming the SSID through CCWifiManager. SetPriorityWifi binds
 * the process to a Wi-Fi network, and on Android Q and later it reuses the network that
 * OnWifiAvailable remembered. All instances share the static semaphore, pending completion source,
 * callback, SSID and network. CancelChangeWifi and DisableWifiNetwork tear down a pending request.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Android.Net;
using Android.OS;
using Java.Lang;
using FENLEDEX.Library.Log;
using FENLEDEX.Models.Network;

using Activity = Android.App.Activity;
using Context = Android.Content.Context;
using WeakReference = System.WeakReference;

namespace FENLEDEX.Android.Models.Network
{
    public class CCConnectionManager : IDisposable
    {
        /// <summary>
        /// Polling step and upper bound in milliseconds for IsSafeConnect: about 30 SSID checks one
        /// second apart before it gives up.
        /// </summary>
        private const long IpCheckInterval = 1000;
        private const long IpCheckTimeOut = 30000;
        /// <summary>
        /// Timeout in ms passed to RequestNetwork; when it elapses the platform calls
        /// OnUnavailable, which ends the wait with false.
        /// </summary>
        private const int ChangeWifiTimeOut = 60000;
        /// <summary>
        /// Guards the creation of the completion source and callback in ChangeWifiAsync against
        /// CancelChangeWifi, so a cancel sees either neither or both fully wired.
        /// </summary>
        static object cancelChengeWifiLock = new object();
        /// <summary>
        /// Count 1 lets only one ChangeWifiAsync run at a time across all instances; IsChangingWifi
        /// reads count 0 as a change in progress.
        /// </summary>
        static readonly SemaphoreSlim _sChangingWifiSem = new SemaphoreSlim(1, 1);
        /// <summary>
        /// Network last reported by OnWifiAvailable and cleared by OnWifiLost; SetPriorityWifi
        /// binds to it directly on Q and later.
        /// </summary>
        static global::Android.Net.Network _sConnectNetwork = null;
        static CCWifiNetworkCallback _sWifiCallback = null;
        static string _sSsid = null;
        CCWifiNetworkCallback _networkCallback;
        ConnectivityManager _connectivityManager;
        CancellationTokenSource _cancellation;
        /// <summary>
        /// Shared by SetPriorityWifi and ChangeWifiAsync, so the handlers and CancelChangeWifi
        /// complete whichever wait was created last.
        /// </summary>
        static TaskCompletionSource<bool> _sCompletionSource;

        private WeakReference<Activity> _activity;

        /// <summary>
        /// 构造函数
        /// </summary>
        public CCConnectionManager(Activity activity)
        {
            _activity = new WeakReference<Activity>(activity);
        }

        /// <summary>
        /// 销毁
        /// </summary>
        public void Dispose()
        {
            // Only drops references and disposes the token source; it does not unregister
            // callbacks or unbind the process, which ResetPriorityWifi and DisableWifiNetwork do.
            _activity = null;
            _cancellation?.Dispose();
            _cancellation = null;
            _networkCallback = null;
            _connectivityManager = null;
        }

        /// <summary>
        /// WiFiネットワークをプロセスの通信先としてバインドする
        /// </summary>
        /// <returns></returns>
        public async Task<bool> SetPriorityWifi()
        {
            // Binding a process to a network needs API 23, so older versions report success
            // without doing anything.
            if (global::Android.OS.Build.VERSION.SdkInt < BuildVersionCodes.M)
            {
                return true;
            }

            var ret = false;
            if (_activity != null)
            {
                // Kept in a field because OnNetworkAvailable and OnWifiAvailable bind through it
                // after the request has returned.
                _connectivityManager = (ConnectivityManager)CurrentActivity.GetSystemService(Context.ConnectivityService);

                if (_connectivityManager != null)
                {
                    //Android VersionがQ以上はWifi切替しない
                    if (global::Android.OS.Build.VERSION.SdkInt >= BuildVersionCodes.Q && _sConnectNetwork != null)
                    {
                        // Reuses the network found by an earlier ChangeWifiAsync without a new
                        // request; below Q a fresh request is made every time.
                        _connectivityManager.BindProcessToNetwork(_sConnectNetwork);
                        return true;
                    }

                    // Created before the request so that a callback firing at once finds it.
                    _sCompletionSource = new TaskCompletionSource<bool>();
                    using (var builder = new NetworkRequest.Builder())
                    {
                        // These two conditions match any ordinary Wi-Fi network, not a particular
                        // SSID.
                        builder.AddCapability(NetCapability.NotRestricted);
                        builder.AddTransportType(TransportType.Wifi);
                        _networkCallback = new CCWifiNetworkCallback();
                        _networkCallback.OnNetworkAvailable += OnNetworkAvailable;

                        try
                        {
                            // No timeout is given, so the await below lasts until
                            // OnNetworkAvailable fires, this call throws, or CancelChangeWifi
                            // completes the shared source.
                            _connectivityManager.RequestNetwork(builder.Build(), _networkCallback);
                        }
                        catch (System.Exception e)
                        {
                            DebugLog.Error(this, e);
                            if (_networkCallback != null)
                            {
                                _networkCallback.OnNetworkAvailable -= OnNetworkAvailable;
                                _networkCallback?.Dispose();
                                _networkCallback = null;
                            }
                            _sCompletionSource.TrySetResult(false);
                        }
                    }

                    ret = await _sCompletionSource.Task;
                    // Cleared so that later callbacks find no pending wait and their ?. calls do
                    // nothing.
                    _sCompletionSource = null;
                }
            }

            return ret;
        }

        /// <summary>
        /// プロセスのネットワークバインドを解除する
        /// </summary>
        public void ResetPriorityWifi()
        {
            if (global::Android.OS.Build.VERSION.SdkInt < BuildVersionCodes.M)
            {
                return;
            }


            if (_activity != null)
            {
                var connectivityManager = (ConnectivityManager)CurrentActivity.GetSystemService(Context.ConnectivityService);
                if (connectivityManager != null)
                {
                    // Null removes the binding, so traffic follows the system default network
                    // again.
                    connectivityManager.BindProcessToNetwork(null);
                }
            }
        }

        /// <summary>
        /// 指定SSIDのWifi接続を行う
        /// </summary>
        /// <param name="ssid">SSID</param>
        /// <param name="preSharedKey">WPA2-PSKのpreSharedKey（ネットワークキー）</param>
        /// <returns></returns>
        public async Task<bool> ChangeWifiAsync(string ssid, string preSharedKey, SecurityType securityType, string bssid)
        {
            // A null or empty SSID fails before the semaphore or a token source is touched.
            if ((ssid == null) || (ssid.Length == 0))
            {
                return false;
            }

            _cancellation = new CancellationTokenSource();
            var cahcelToken = _cancellation.Token;

            // If the token is cancelled before the delegate starts, the awaited task is cancelled
            // and the await throws rather than returning false.
            var ret = await Task.Run(async () =>
            {
                // Waits for a change in progress from any instance to finish; the finally block
                // releases it.
                await _sChangingWifiSem.WaitAsync().ConfigureAwait(false);
                try
                {
                    ConnectivityManager connectivityManager = null;
                    if (_activity != null)
                    {
                        connectivityManager = (ConnectivityManager)CurrentActivity.GetSystemService(Context.ConnectivityService);
                    }

                    if (connectivityManager == null)
                    {
                        return false;
                    }

                    // Stored before the request so that IsSafeConnect can check it once
                    // OnWifiAvailable fires.
                    _sSsid = ssid;
                    NetworkSpecifier capabiltyWifiSpecifier;
                    using (var builder = new global::Android.Net.Wifi.WifiNetworkSpecifier.Builder())
                    {
                        builder.SetSsid(ssid);
                        if (!string.IsNullOrEmpty(bssid))
                        {
                            // M-0944対応：WiFiチャネル割当リトライ時のバグでOS側でMACアドレスがnull設定になっていた場合のブロックしないように対応
                            try
                            {
                                // A BSSID that cannot be parsed makes FromString throw; the error
                                // is logged and the request goes ahead matching by SSID alone.
                                builder.SetBssid(global::Android.Net.MacAddress.FromString(bssid));
                            }
                            catch (System.Exception e)
                            {
                                DebugLog.Error(this, e);
                            }
                        }

                        // Without a key the specifier describes an open network; only WPA2 and
                        // WPA3 personal set a passphrase, and any other type leaves it open.
                        if ((preSharedKey != null) && (preSharedKey.Length > 0))
                        {
                            switch (securityType)
                            {
                                case SecurityType.Wpa2Personal:
                                    builder.SetWpa2Passphrase(preSharedKey);
                                    break;
                                case SecurityType.Wpa3Personal:
                                    builder.SetWpa3Passphrase(preSharedKey);
                                    break;
                                default:
                                    break;
                            }
                        }
                        capabiltyWifiSpecifier = builder.Build();
                    }

                    NetworkRequest requestWifiOnly;
                    using (var builder = new NetworkRequest.Builder())
                    {
                        // Removing the Internet capability lets an access point with no internet
                        // access match; the specifier narrows the match to the SSID, and to the
                        // BSSID if one was set.
                        requestWifiOnly = builder
                            .AddTransportType(TransportType.Wifi)
                            .RemoveCapability(NetCapability.Internet)
                            .SetNetworkSpecifier(capabiltyWifiSpecifier)
                            .Build();
                    }

                    // Last token check before the shared state is replaced; after it, only a
                    // completion by CancelChangeWifi stops the wait early.
                    if (cahcelToken.IsCancellationRequested)
                    {
                        return false;
                    }

                    // Uses the lock that CancelChangeWifi takes, so a cancel cannot run between
                    // creating the source and wiring the handlers.
                    lock (cancelChengeWifiLock)
                    {
                        _sCompletionSource = new TaskCompletionSource<bool>();
                        _sWifiCallback = new CCWifiNetworkCallback();
                        _sWifiCallback.OnNetworkAvailable += OnWifiAvailable;
                        _sWifiCallback.OnNetworkUnavailable += OnWifiUnavailable;
                        _sWifiCallback.OnNetworkLost += OnWifiLost;
                    }

                    try
                    {
                        // The platform calls OnAvailable, or OnUnavailable once ChangeWifiTimeOut
                        // ms pass.
                        connectivityManager.RequestNetwork(requestWifiOnly, _sWifiCallback, ChangeWifiTimeOut);
                    }
                    catch (System.Exception e)
                    {
                        DebugLog.Error(this, e);
                        if (_sWifiCallback != null)
                        {
                            _sWifiCallback.OnNetworkAvailable -= OnWifiAvailable;
                            _sWifiCallback.OnNetworkUnavailable -= OnWifiUnavailable;
                            _sWifiCallback.OnNetworkLost -= OnWifiLost;
                            _sWifiCallback?.Dispose();
                            _sWifiCallback = null;
                        }
                        _sCompletionSource.TrySetResult(false);
                    }

                    // The result comes from OnWifiAvailable (SSID confirmed), OnWifiUnavailable
                    // (false), CancelChangeWifi (false) or the catch above.
                    var isConnected = await _sCompletionSource.Task;
                    _sCompletionSource = null;
                    // On success the callback stays registered, so the requested network is held
                    // until DisableWifiNetwork unregisters it.
                    return isConnected;
                }
                finally
                {
                    _sChangingWifiSem.Release();
                }
            }, cahcelToken);

            return ret;
        }

        /// <summary>
        /// 現在WiFi切換処理中かどうか
        /// </summary>
        /// <returns></returns>
        public bool IsChangingWifi()
        {
            // CurrentCount is 0 while a ChangeWifiAsync holds the semaphore, from WaitAsync until
            // its finally block.
            return _sChangingWifiSem.CurrentCount == 0;
        }

        /// <summary>
        /// WiFi切替処理をキャンセルする
        /// </summary>
        public void CancelChangeWifi()
        {
            lock (cancelChengeWifiLock)
            {
                _cancellation?.Cancel();
                // With no wait pending ?. does nothing, and on a wait that has already completed
                // TrySetResult does nothing.
                _sCompletionSource?.TrySetResult(false);
                DisableWifiNetwork();
            }
        }

        /// <summary>
        /// 接続したSSIDのWiFi無効化
        /// </summary>
        /// <returns></returns>
        public bool DisableWifiNetwork()
        {
            var ret = false;

            if (_activity != null)
            {
                var connectivityManager = (ConnectivityManager)CurrentActivity.GetSystemService(Context.ConnectivityService);
                if (connectivityManager != null)
                {
                    // With no ChangeWifiAsync callback registered it returns false, so a second
                    // call returns false.
                    if (_sWifiCallback != null)
                    {
                        _sWifiCallback.OnNetworkAvailable -= OnWifiAvailable;
                        _sWifiCallback.OnNetworkUnavailable -= OnWifiUnavailable;
                        _sWifiCallback.OnNetworkLost -= OnWifiLost;
                        try
                        {
                            // Unregistering releases the requested network; an exception is logged
                            // and the reference is cleared anyway.
                            connectivityManager.UnregisterNetworkCallback(_sWifiCallback);
                        }
                        catch (System.Exception e)
                        {
                            DebugLog.Error(this, e);
                        }
                        _sWifiCallback = null;
                        ret = true;
                    }
                }
            }

            return ret;
        }

        private Activity CurrentActivity
        {
            get
            {
                Activity target = null;
                // Null once the activity has been collected or Dispose has cleared the reference.
                _activity?.TryGetTarget(out target);
                return target;
            }
        }

        /// <summary>
        /// Blocks the calling thread and reads the SSID every IpCheckInterval ms until it equals
        /// _sSsid or IpCheckTimeOut ms pass. GetSSID gives null until an IP address is assigned, so
        /// this also waits for addressing. Example: a match on the fourth read returns true after
        /// about 3 s, and no match returns false after about 30 s.
        /// </summary>
        private bool IsSafeConnect()
        {
            var activity = CurrentActivity;
            var start = JavaSystem.CurrentTimeMillis();
            if (activity != null)
            {
                using (var manager = new CCWifiManager(activity))
                {
                    do
                    {
                        var ssid = manager.GetSSID();
                        if ((ssid != null) && (ssid.Equals(_sSsid)))
                        {
                            return true;
                        }
                        Java.Lang.Thread.Sleep(IpCheckInterval);
                    }
                    while(JavaSystem.CurrentTimeMillis() - start < IpCheckTimeOut);
                }
            }

            return false;
        }

        /// <summary>
        /// Handles the SetPriorityWifi request. It unhooks itself so that later reports are
        /// ignored, binds the process to the network, unregisters the callback to end the request,
        /// and completes the wait with true.
        /// </summary>
        void OnNetworkAvailable(object sender, CCWifiNetworkAvailableEventArgs evt)
        {
            if (_networkCallback != null)
            {
                _networkCallback.OnNetworkAvailable -= OnNetworkAvailable;
            }

            _connectivityManager?.BindProcessToNetwork(evt.ANetwork);
            try
            {
                if (_networkCallback != null)
                {
                    _connectivityManager?.UnregisterNetworkCallback(_networkCallback);
                }
            }
            catch (System.Exception e)
            {
                DebugLog.Error(this, e);
            }
            _networkCallback = null;
            _sCompletionSource?.SetResult(true);
        }

        /// <summary>
        /// Remembers the network for SetPriorityWifi and binds through _connectivityManager, which
        /// only SetPriorityWifi sets on this instance. It then confirms the SSID with
        /// IsSafeConnect, which can hold this callback thread for up to about 30 s.
        /// </summary>
        void OnWifiAvailable(object sender, CCWifiNetworkAvailableEventArgs evt)
        {
            _sConnectNetwork = evt.ANetwork;
            _connectivityManager?.BindProcessToNetwork(evt.ANetwork);
            var ret = IsSafeConnect();
            _sCompletionSource?.SetResult(ret);
        }

        void OnWifiUnavailable(object sender, CCWifiNetworkAvailableEventArgs evt)
        {
            // Raised when ChangeWifiTimeOut elapses or the request cannot be met.
            _sCompletionSource?.SetResult(false);
        }

        void OnWifiLost(object sender, CCWifiNetworkAvailableEventArgs evt)
        {
            // Only forgets the network; a pending wait is not completed here.
            _sConnectNetwork = null;
        }

    }
}
