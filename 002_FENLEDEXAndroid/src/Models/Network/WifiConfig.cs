/*
 * Android implementation of IWifiConfig, registered as a Xamarin.Forms dependency, for joining,
 * leaving and prioritising a Wi-Fi network. Most methods first look up the current activity from
 * FENLEDEXApplication and return a failure value (false, null or CanNotConnectToPrinter) when
 * there is none. They then work through a CCWifiManager or CCConnectionManager created and
 * disposed within the call. Behaviour splits at API level 29 (Q): from Q on, connecting uses
 * CCConnectionManager.ChangeWifiAsync and may first open the system Wi-Fi panel via MainActivity,
 * while earlier versions enable Wi-Fi and connect through CCWifiManager. Each connect attempt runs
 * under a timer that cancels it when it takes too long.
 */
using System;
using System.Threading.Tasks;
using System.Timers;
using Android.Content;
using Android.Net;
using FENLEDEX.Android.Common;
using FENLEDEX.Library.Log;
using FENLEDEX.Models.Network;

[assembly: Xamarin.Forms.Dependency(typeof(FENLEDEX.Android.Models.Network.WifiConfig))]

namespace FENLEDEX.Android.Models.Network
{
    public class WifiConfig : IWifiConfig
    {
        /// <summary>
        /// Request code for the Wi-Fi panel activity started in OpenWifiPanelAsync; being public,
        /// it can be compared against in activity-result handling elsewhere.
        /// </summary>
        public const int RequestCodeWifiSettingPanel = 900;
        /// <summary>
        /// Milliseconds before a pre-Q connect attempt is cancelled (20 s).
        /// </summary>
        private const int ConnectToWifiTimeout = 20000;
        /// <summary>
        /// Milliseconds before a Q-or-later network change is cancelled (60 s), three times the
        /// pre-Q limit.
        /// </summary>
        private const int ChangeWifiTimeout = 60000;

        /******************************************************
         * From IWifiConfig
         ******************************************************/

        public bool RequestLocalNetworkPermission(string ipAddress)
        {
            // Does not exist on Android.
            return true;
        }

        public string GetSSID()
        {
            // Null is returned when no activity is current; otherwise CCWifiManager's value is
            // passed back unchanged.
            string ssid = null;

            var activity = (global::Android.App.Application.Context as FENLEDEXApplication)?.CurrentActivity;
            if (activity == null)
            {
                return ssid;
            }

            // Device with target API level 26 and later when connecting using the WifiInfo class requires ACCESS_FINE_LOCATION permissions.
            // Permissions are checked in CCWifiManager.
            using (var wifiManager = new CCWifiManager(activity))
            {
                ssid = wifiManager.GetSSID();
            }

            return ssid;
        }

        public bool IsEnableWifi()
        {
            bool isEnable = false;

            var activity = (global::Android.App.Application.Context as FENLEDEXApplication)?.CurrentActivity;
            if (activity == null)
            {
                return false;
            }

            using (var wifiManager = new CCWifiManager(activity))
            {
                isEnable = wifiManager.IsEnableWifi();
            }

            return isEnable;
        }

        /// <summary>
        /// Complements IsNeedResetWifiAfterChangedPassword: at any API level exactly one of the two
        /// returns true. For example, API 28 gives true here and false there.
        /// </summary>
        public bool IsAutoEnableWifi()
        {
            // Android Q or later will no longer be able to turn Wi-Fi off and on.
            var sdkInt = global::Android.OS.Build.VERSION.SdkInt;
            return sdkInt < global::Android.OS.BuildVersionCodes.Q; // earlier Q
        }

        public bool IsNeedResetWifiAfterChangedPassword()
        {
            return global::Android.OS.Build.VERSION.SdkInt >= global::Android.OS.BuildVersionCodes.Q; // Q or later
        }

        public async Task<ConnectToWifiResultType> ConnectToWifiAsync(string ssidName, string passPhrase, SecurityType securityType, string bssidName)
        {
            DebugLog.Start(this);

            // Checked before any work starts, so on API levels below 29 a WPA3 request fails at
            // once without touching Wi-Fi.
            if (securityType == SecurityType.WPA3 && !IsSupportedWPA3())
            {
                return ConnectToWifiResultType.CanNotConnectToPrinter;
            }

            // The connection steps run on a thread-pool thread via Task.Run. Every failure inside
            // returns CanNotConnectToPrinter, and Success is set only when the manager reports a
            // connection.
            ConnectToWifiResultType result = await Task.Run(async () =>
            {
                if (string.IsNullOrEmpty(ssidName))
                {
                    return ConnectToWifiResultType.CanNotConnectToPrinter;
                }

                var activity = (global::Android.App.Application.Context as FENLEDEXApplication)?.CurrentActivity;
                if (activity == null)
                {
                    return ConnectToWifiResultType.CanNotConnectToPrinter;
                }

                ConnectToWifiResultType connectResult = ConnectToWifiResultType.CanNotConnectToPrinter;

                // API 29 and later cannot toggle Wi-Fi directly (see IsAutoEnableWifi). So this
                // branch asks CCConnectionManager to change network and, if Wi-Fi is off, has the
                // user switch it on in the settings panel.
                if (global::Android.OS.Build.VERSION.SdkInt >= global::Android.OS.BuildVersionCodes.Q)
                {
                    // Q or later.

                    using (var connectionManager = new CCConnectionManager(activity))
                    {
                        // Once disabled, it will not be able to connect to the Internet.
                        connectionManager.DisableWifiNetwork();

                        // A panel that fails, or Wi-Fi that is still off afterwards, ends the
                        // attempt here.
                        if (!IsEnableWifi())
                        {
                            var isSuccessOpenPanel = await OpenWifiPanelAsync(activity);
                            if (!isSuccessOpenPanel)
                            {
                                // Failed to enable Wi-Fi.
                                return ConnectToWifiResultType.CanNotConnectToPrinter;
                            }
                        }

                        // timer
                        System.Timers.Timer timeoutTimer = new System.Timers.Timer(ChangeWifiTimeout);

                        // Elapsed fires on a thread-pool thread and cancels the pending
                        // ChangeWifiAsync. AutoReset keeps its default of true, so the handler
                        // repeats every 60 s until Stop is called.
                        timeoutTimer.Elapsed += delegate
                        {
                            connectionManager?.CancelChangeWifi();
                        };

                        timeoutTimer.Start();

                        // The timer is stopped and disposed as soon as this await returns,
                        // whatever the outcome.
                        bool isConnected = await connectionManager.ChangeWifiAsync(ssidName, passPhrase, securityType,
                                                                                   bssidName);
                        timeoutTimer.Stop();
                        timeoutTimer.Dispose();
                        timeoutTimer = null;

                        if (isConnected)
                        {
                            connectResult = ConnectToWifiResultType.Success;
                        }

                    }
                }
                else
                {
                    // Before API 29 the app can switch Wi-Fi on itself, so it does so without
                    // asking the user.
                    using (var wifiManager = new CCWifiManager(activity))
                    {

                        // Enable Wi-Fi.                            
                        if (!IsEnableWifi())
                        {
                            await wifiManager.EnableWifiAsync();
                        }

                        // Connect.
                        // Create timer.
                        System.Timers.Timer timeoutTimer = new System.Timers.Timer(ConnectToWifiTimeout);

                        // Same guard as the Q branch, but it uses the 20 s ConnectToWifiTimeout
                        // and cancels through CancelConnectWifi.
                        timeoutTimer.Elapsed += delegate
                        {
                            wifiManager?.CancelConnectWifi();
                        };

                        timeoutTimer.Start();

                        // Only the SSID and passphrase are handed over on this path; the security
                        // type and BSSID are not part of this request.
                        var wifiConnectToData = new CCWifiConnectToData(ssidName, passPhrase);

                        bool isConnected = await wifiManager.ConnectWifiAsync(wifiConnectToData);
                        timeoutTimer.Stop();
                        timeoutTimer.Dispose();
                        timeoutTimer = null;

                        if (isConnected)
                        {
                            connectResult = ConnectToWifiResultType.Success;
                        }

                    }
                }

                return connectResult;
            });

            DebugLog.End(this);
            return result;
        }

        public void DisconnectFromWifi(string ssidName)
        {
            if (string.IsNullOrEmpty(ssidName))
            {
                return;
            }

            var activity = (global::Android.App.Application.Context as FENLEDEXApplication)?.CurrentActivity;
            if (activity == null)
            {
                return;
            }

            // From API 29 the given SSID is otherwise unused, because DisableWifiNetwork takes no
            // network name; before 29, FinishWifi receives it.
            if (global::Android.OS.Build.VERSION.SdkInt >= global::Android.OS.BuildVersionCodes.Q)
            {
                // Q or later.
                using (var connectionManager = new CCConnectionManager(activity))
                {
                    // Once disabled, it will not be able to connect to the Internet.
                    connectionManager.DisableWifiNetwork();
                }
            }
            else
            {
                // earlier Q.
                using (var wifiManager = new CCWifiManager(activity))
                {
                    wifiManager.FinishWifi(ssidName);
                }
            }
        }

        public bool IsProcessingChangeWifi()
        {
            var activity = (global::Android.App.Application.Context as FENLEDEXApplication)?.CurrentActivity;
            if (activity == null)
            {
                return false;
            }

            using (var wifiManager = new CCConnectionManager(activity))
            {
                return wifiManager.IsChangingWifi();
            }
        }

        public void CancelChangeWifi()
        {
            var activity = (global::Android.App.Application.Context as FENLEDEXApplication)?.CurrentActivity;
            if (activity == null)
            {
                return;
            }

            using (var wifiManager = new CCConnectionManager(activity))
            {
                wifiManager.CancelChangeWifi();
            }
        }

        /// <summary>
        /// The result comes straight from CCConnectionManager.SetPriorityWifi; false can also mean
        /// no activity was current.
        /// </summary>
        public async Task<bool> SetNetworkPriorityToWifi()
        {
            DebugLog.Start(this);

            var activity = (global::Android.App.Application.Context as FENLEDEXApplication)?.CurrentActivity;
            if (activity == null)
            {
                return false;
            }

            bool isSucceed = false;

            using (var connectivityManager = new CCConnectionManager(activity))
            {
                DebugLog.Info(this, "SetNetworkPriorityToWifi Start()");
                isSucceed = await connectivityManager.SetPriorityWifi();
                DebugLog.Info(this, "SetNetworkPriorityToWifi End()");
            }

            DebugLog.End(this);
            return isSucceed;
        }

        /// <summary>
        /// Runs synchronously and wraps its answer in a completed task. True only says that
        /// ResetPriorityWifi was called.
        /// </summary>
        public Task<bool> SetNetworkPriorityToDefault()
        {
            var activity = (global::Android.App.Application.Context as FENLEDEXApplication)?.CurrentActivity;
            if (activity == null)
            {
                return Task.FromResult(false);
            }

            using (var connectivityManager = new CCConnectionManager(activity))
            {
                connectivityManager.ResetPriorityWifi();
            }

            return Task.FromResult(true);
        }

        public string GetInterfaceName()
        {
            var activity = (global::Android.App.Application.Context as FENLEDEXApplication)?.CurrentActivity;
            if (activity == null)
            {
                return null;
            }

            // Reads the interface of the currently active network, which need not be Wi-Fi. Null
            // is returned when no activity is current or no link properties are available.
            ConnectivityManager connectivityManager
                = (ConnectivityManager)activity.GetSystemService(Context.ConnectivityService);
            LinkProperties linkProperty
                = connectivityManager.GetLinkProperties(connectivityManager.ActiveNetwork);

            if (linkProperty == null)
            {
                return null;
            }
            return linkProperty.InterfaceName;
        }

        /// <summary>
        /// Uses the same API level 29 threshold as the Q branches in ConnectToWifiAsync; for
        /// example, API 28 returns false and API 30 returns true.
        /// </summary>
        public bool IsSupportedWPA3()
        {
            // The API level when adding WPA3 was API level 29.
            var sdkInt = global::Android.OS.Build.VERSION.SdkInt;
            if (sdkInt >= global::Android.OS.BuildVersionCodes.Q) // later Q:API=API level 29
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Opens the system Wi-Fi settings panel from MainActivity and waits on
        /// MainActivity.WifiPanelCompletionSource, which something outside this method has to
        /// complete. Returns true only if that result is true and Wi-Fi is enabled afterwards.
        /// </summary>
        private async Task<bool> OpenWifiPanelAsync(global::Android.App.Activity activity)
        {
            if (activity == null)
            {
                return false;
            }

            // Turn off wifi temporarily, /////////////////////////////////
            // because connecting to the Internet during the change process may complete processing at the timing of this callback,
            // and may not return to the application.
            using (var connectionManager = new CCConnectionManager(activity))
            {
                connectionManager.DisableWifiNetwork();
            }

            bool isSucceed = false;

            // The caller must pass a MainActivity; any other activity leaves this null and the
            // panel cannot be opened.
            MainActivity mainActivity = activity as MainActivity;
            if (mainActivity == null)
            {
                return false;
            }
            // A fresh source replaces any earlier one for each call, and the await below does not
            // finish until this source receives a result.
            mainActivity.WifiPanelCompletionSource = new TaskCompletionSource<bool>();

            try
            {
                using (Intent panelIntent = new Intent(global::Android.Provider.Settings.Panel.ActionWifi))
                {
                    // Open the Wi-Fi settings.
                    mainActivity.StartActivityForResult(panelIntent, RequestCodeWifiSettingPanel);
                    isSucceed = await mainActivity.WifiPanelCompletionSource.Task;
                }
            }
            catch (Exception ex)
            {
                DebugLog.Error(this, ex);
                // TrySetResult avoids throwing if the source was already completed; isSucceed
                // stays false on this path.
                mainActivity.WifiPanelCompletionSource?.TrySetResult(false);
            }

            // Cleared once the attempt ends, so no source stays attached to MainActivity between
            // attempts.
            mainActivity.WifiPanelCompletionSource = null;

            if (isSucceed)
            {
                // A positive panel result counts only if Wi-Fi is actually enabled afterwards.
                isSucceed = this.IsEnableWifi();
            }

            return isSucceed;
        }
    }
}
