// Stand-in for Android.Net and Android.Net.Wifi: URIs, and the phone's Wi-Fi radio. The radio joins
// whatever network it is asked for (a saved network it enables, or a network a request specifies) and
// reports it as joined with address 127.0.0.1 on StubHost.WifiInterfaceName; connectivity callbacks run on
// a background thread and Wi-Fi broadcasts on the main thread, as on Android.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Android.Content;
using Android.Net.Wifi;

namespace Android.Net
{
    public class Uri : Java.Lang.Object, OS.IParcelable
    {
        private readonly string _text;

        private Uri(string text)
        {
            _text = text;
            var rest = text;
            var colon = rest.IndexOf(':');
            var firstSlash = rest.IndexOf('/');
            if (colon > 0 && (firstSlash < 0 || colon < firstSlash))
            {
                Scheme = rest.Substring(0, colon);
                rest = rest.Substring(colon + 1);
            }
            var hash = rest.IndexOf('#');
            if (hash >= 0)
            {
                Fragment = rest.Substring(hash + 1);
                rest = rest.Substring(0, hash);
            }
            var question = rest.IndexOf('?');
            if (question >= 0)
            {
                Query = rest.Substring(question + 1);
                rest = rest.Substring(0, question);
            }
            if (rest.StartsWith("//"))
            {
                rest = rest.Substring(2);
                var slash = rest.IndexOf('/');
                Authority = slash < 0 ? rest : rest.Substring(0, slash);
                rest = slash < 0 ? string.Empty : rest.Substring(slash);
            }
            Path = rest;
        }

        /// <summary>Parses the text as Android does: it never fails, it only splits.</summary>
        public static Uri Parse(string uriString)
        {
            if (uriString == null)
            {
                throw new ArgumentNullException(nameof(uriString));
            }
            return new Uri(uriString);
        }

        public string Scheme { get; }

        public string Authority { get; }

        public string Path { get; }

        public string Query { get; }

        public string Fragment { get; }

        public IList<string> PathSegments => (Path ?? string.Empty).Split('/', StringSplitOptions.RemoveEmptyEntries).Select(System.Uri.UnescapeDataString).ToList();

        public string LastPathSegment => PathSegments.LastOrDefault();

        public override string ToString() => _text;

        public override bool Equals(object obj) => obj is Uri other && other._text == _text;

        public override int GetHashCode() => _text.GetHashCode();
    }

    public sealed class Network : Java.Lang.Object
    {
        internal Network(int netId) => NetId = netId;

        internal int NetId { get; }

        public override string ToString() => NetId.ToString();
    }

    public sealed class LinkProperties : Java.Lang.Object
    {
        internal LinkProperties(string interfaceName) => InterfaceName = interfaceName;

        public string InterfaceName { get; }
    }

    public enum NetCapability
    {
        Mms = 0,
        Internet = 12,
        NotRestricted = 13,
        Trusted = 14,
        NotVpn = 15,
        Validated = 16,
    }

    public enum TransportType
    {
        Cellular = 0,
        Wifi = 1,
        Bluetooth = 2,
        Ethernet = 3,
        Vpn = 4,
    }

    public abstract class NetworkSpecifier : Java.Lang.Object
    {
    }

    public sealed class MacAddress : Java.Lang.Object
    {
        private readonly string _text;

        private MacAddress(string text) => _text = text;

        /// <summary>"xx:xx:xx:xx:xx:xx"; anything else throws.</summary>
        public static MacAddress FromString(string addr)
        {
            var parts = addr?.Split(':');
            if (parts == null || parts.Length != 6 || parts.Any(p => p.Length != 2 || !byte.TryParse(p, System.Globalization.NumberStyles.HexNumber, null, out _)))
            {
                throw new ArgumentException(addr + " was not a valid MAC address");
            }
            return new MacAddress(addr.ToLowerInvariant());
        }

        public override string ToString() => _text;
    }

    public class NetworkRequest : Java.Lang.Object
    {
        internal HashSet<NetCapability> Capabilities { get; } = new HashSet<NetCapability> { NetCapability.Internet, NetCapability.NotRestricted, NetCapability.Trusted, NetCapability.NotVpn };

        internal HashSet<TransportType> Transports { get; } = new HashSet<TransportType>();

        internal NetworkSpecifier Specifier { get; set; }

        public class Builder : Java.Lang.Object
        {
            private readonly NetworkRequest _request = new NetworkRequest();

            public Builder AddCapability(NetCapability capability)
            {
                _request.Capabilities.Add(capability);
                return this;
            }

            public Builder RemoveCapability(NetCapability capability)
            {
                _request.Capabilities.Remove(capability);
                return this;
            }

            public Builder AddTransportType(TransportType transportType)
            {
                _request.Transports.Add(transportType);
                return this;
            }

            public Builder SetNetworkSpecifier(NetworkSpecifier specifier)
            {
                _request.Specifier = specifier;
                return this;
            }

            public NetworkRequest Build() => _request;
        }
    }

    public class ConnectivityManager : Java.Lang.Object
    {
        internal ConnectivityManager()
        {
        }

        public class NetworkCallback : Java.Lang.Object
        {
            public virtual void OnAvailable(Network network)
            {
            }

            public virtual void OnLost(Network network)
            {
            }

            public virtual void OnUnavailable()
            {
            }
        }

        /// <summary>The Wi-Fi network when one is joined.</summary>
        public Network ActiveNetwork => NetworkState.CurrentNetwork;

        public Network BoundNetworkForProcess { get; private set; }

        /// <summary>
        /// Only records the network and returns true, so no traffic is rerouted; on Android the
        /// process's new sockets and DNS lookups then go over the bound network.
        /// </summary>
        public bool BindProcessToNetwork(Network network)
        {
            BoundNetworkForProcess = network;
            return true;
        }

        public LinkProperties GetLinkProperties(Network network)
        {
            return network != null && network == NetworkState.CurrentNetwork ? new LinkProperties(StubHost.WifiInterfaceName) : null;
        }

        public void RequestNetwork(NetworkRequest request, NetworkCallback networkCallback) => NetworkState.Request(request, networkCallback, 0);

        public void RequestNetwork(NetworkRequest request, NetworkCallback networkCallback, int timeoutMs)
        {
            if (timeoutMs <= 0)
            {
                throw new ArgumentException("Non-positive timeoutMs: " + timeoutMs);
            }
            NetworkState.Request(request, networkCallback, timeoutMs);
        }

        public void UnregisterNetworkCallback(NetworkCallback networkCallback) => NetworkState.Unregister(networkCallback);
    }

    /// <summary>The Wi-Fi radio: saved networks, the joined one, and the requests waiting on it.</summary>
    internal static class NetworkState
    {
        public const string WifiStateChangedAction = "android.net.wifi.WIFI_STATE_CHANGED";
        public const string NetworkStateChangedAction = "android.net.wifi.STATE_CHANGE";
        public const string ScanResultsAvailableAction = "android.net.wifi.SCAN_RESULTS";

        /// <summary>127.0.0.1 as WifiInfo reports it (low byte first).</summary>
        public const int JoinedIpAddress = 0x0100007F;

        private sealed class Pending
        {
            public NetworkRequest Request;
            public ConnectivityManager.NetworkCallback Callback;
            public Network Delivered;
            public string PreviousSsid;
            public bool Holds;
        }

        private static readonly object _lock = new object();
        private static readonly List<WifiConfiguration> _saved = new List<WifiConfiguration>();
        private static readonly List<Pending> _requests = new List<Pending>();
        private static bool _started;
        private static string _homeSsid = "AndroidWifi";
        private static int _nextNetId = 100;
        private static int _nextConfigId;

        public static bool WifiEnabled { get; private set; } = true;

        public static string CurrentSsid { get; private set; }

        public static int CurrentNetworkId { get; private set; } = -1;

        public static Network CurrentNetwork { get; private set; }

        public static string HomeSsid
        {
            get => _homeSsid;
            set
            {
                lock (_lock)
                {
                    _homeSsid = value;
                    _started = false;
                    _saved.Clear();
                    CurrentSsid = null;
                    CurrentNetwork = null;
                    Start();
                }
            }
        }

        public static string DefaultInterfaceName()
        {
            try
            {
                var nic = NetworkInterface.GetAllNetworkInterfaces().FirstOrDefault(n =>
                    n.OperationalStatus == OperationalStatus.Up &&
                    n.NetworkInterfaceType != NetworkInterfaceType.Loopback &&
                    n.GetIPProperties().UnicastAddresses.Any(a => a.Address.AddressFamily == AddressFamily.InterNetwork));
                return nic?.Name ?? "wlan0";
            }
            catch (NetworkInformationException)
            {
                return "wlan0";
            }
        }

        private static void Start()
        {
            if (_started)
            {
                return;
            }
            _started = true;
            if (!string.IsNullOrEmpty(_homeSsid))
            {
                var home = new WifiConfiguration { Ssid = "\"" + _homeSsid + "\"", NetworkId = _nextConfigId++, Enabled = true };
                _saved.Add(home);
                if (WifiEnabled)
                {
                    JoinLocked(_homeSsid, home.NetworkId);
                }
            }
        }

        public static T Locked<T>(Func<T> f)
        {
            lock (_lock)
            {
                Start();
                return f();
            }
        }

        private static void JoinLocked(string ssid, int configId)
        {
            if (CurrentNetwork != null)
            {
                LeaveLocked();
            }
            CurrentSsid = ssid;
            CurrentNetworkId = configId;
            CurrentNetwork = new Network(_nextNetId++);
            var network = CurrentNetwork;
            foreach (var p in _requests.Where(p => p.Delivered == null && Matches(p.Request, ssid)).ToList())
            {
                p.Delivered = network;
                var callback = p.Callback;
                Task.Run(() => callback.OnAvailable(network));
            }
            Broadcasts.Send(new Intent(NetworkStateChangedAction));
        }

        private static void LeaveLocked()
        {
            var lost = CurrentNetwork;
            CurrentSsid = null;
            CurrentNetworkId = -1;
            CurrentNetwork = null;
            if (lost == null)
            {
                return;
            }
            foreach (var p in _requests.Where(p => p.Delivered == lost).ToList())
            {
                p.Delivered = null;
                var callback = p.Callback;
                Task.Run(() => callback.OnLost(lost));
            }
            Broadcasts.Send(new Intent(NetworkStateChangedAction));
        }

        /// <summary>Joins the best enabled saved network (the home network first), if Wi-Fi is on.</summary>
        private static void AutoJoinLocked()
        {
            if (!WifiEnabled || CurrentNetwork != null)
            {
                return;
            }
            var best = _saved.FirstOrDefault(c => c.Enabled && Unquote(c.Ssid) == _homeSsid) ?? _saved.FirstOrDefault(c => c.Enabled);
            if (best != null)
            {
                JoinLocked(Unquote(best.Ssid), best.NetworkId);
            }
        }

        /// <summary>
        /// Only a Wi-Fi specifier's SSID is compared; the request's capabilities and transport
        /// types are never looked at, so a request for a cellular transport still gets the Wi-Fi
        /// network, where Android offers only a network that has them.
        /// </summary>
        private static bool Matches(NetworkRequest request, string ssid)
        {
            return !(request.Specifier is WifiNetworkSpecifier s) || s.Ssid == ssid;
        }

        internal static string Unquote(string ssid) => ssid != null && ssid.Length >= 2 && ssid.StartsWith("\"") && ssid.EndsWith("\"") ? ssid.Substring(1, ssid.Length - 2) : ssid;

        public static void Request(NetworkRequest request, ConnectivityManager.NetworkCallback callback, int timeoutMs)
        {
            lock (_lock)
            {
                Start();
                var pending = new Pending { Request = request, Callback = callback };
                _requests.Add(pending);
                if (request.Specifier is WifiNetworkSpecifier specifier && WifiEnabled)
                {
                    // The phone asks nothing and joins the network the request names.
                    pending.PreviousSsid = CurrentSsid;
                    pending.Holds = true;
                    // The specifier's BSSID and passphrase are not checked, so any passphrase
                    // joins the named SSID at once, where on Android a wrong one would not
                    // connect.
                    JoinLocked(specifier.Ssid, -1);
                }
                else if (CurrentNetwork != null && Matches(request, CurrentSsid))
                {
                    var network = CurrentNetwork;
                    pending.Delivered = network;
                    Task.Run(() => callback.OnAvailable(network));
                }
                if (pending.Delivered == null && timeoutMs > 0)
                {
                    Task.Delay(timeoutMs).ContinueWith(_ =>
                    {
                        lock (_lock)
                        {
                            if (!_requests.Contains(pending) || pending.Delivered != null)
                            {
                                return;
                            }
                            _requests.Remove(pending);
                        }
                        callback.OnUnavailable();
                    });
                }
            }
        }

        public static void Unregister(ConnectivityManager.NetworkCallback callback)
        {
            lock (_lock)
            {
                var pending = _requests.FirstOrDefault(p => p.Callback == callback);
                if (pending == null)
                {
                    throw new ArgumentException("NetworkCallback was not registered");
                }
                _requests.Remove(pending);
                if (pending.Holds && pending.Delivered != null && pending.Delivered == CurrentNetwork)
                {
                    // Releasing the request lets the phone go back to the network it had.
                    LeaveLocked();
                    var previous = _saved.FirstOrDefault(c => c.Enabled && Unquote(c.Ssid) == pending.PreviousSsid);
                    if (previous != null && WifiEnabled)
                    {
                        JoinLocked(Unquote(previous.Ssid), previous.NetworkId);
                    }
                    else
                    {
                        AutoJoinLocked();
                    }
                }
            }
        }

        // ---- WifiManager's side ----

        public static bool SetWifiEnabled(bool enabled)
        {
            lock (_lock)
            {
                Start();
                if (WifiEnabled == enabled)
                {
                    return true;
                }
                WifiEnabled = enabled;
                if (enabled)
                {
                    AutoJoinLocked();
                }
                else
                {
                    LeaveLocked();
                }
                Broadcasts.Send(new Intent(WifiStateChangedAction));
                return true;
            }
        }

        public static List<WifiConfiguration> Saved() => Locked(() => _saved.Select(c => c.Copy()).ToList());

        public static int Add(WifiConfiguration config)
        {
            return Locked(() =>
            {
                if (string.IsNullOrEmpty(config?.Ssid))
                {
                    return -1;
                }
                var saved = config.Copy();
                saved.NetworkId = _nextConfigId++;
                saved.Enabled = false;
                _saved.Add(saved);
                return saved.NetworkId;
            });
        }

        public static int Update(WifiConfiguration config)
        {
            return Locked(() =>
            {
                var index = _saved.FindIndex(c => c.NetworkId == config.NetworkId);
                if (index < 0)
                {
                    return -1;
                }
                var updated = config.Copy();
                updated.Enabled = _saved[index].Enabled;
                _saved[index] = updated;
                return updated.NetworkId;
            });
        }

        public static bool Remove(int netId)
        {
            return Locked(() =>
            {
                if (_saved.RemoveAll(c => c.NetworkId == netId) == 0)
                {
                    return false;
                }
                if (CurrentNetworkId == netId)
                {
                    LeaveLocked();
                    AutoJoinLocked();
                }
                return true;
            });
        }

        public static bool Enable(int netId, bool attemptConnect)
        {
            return Locked(() =>
            {
                var config = _saved.FirstOrDefault(c => c.NetworkId == netId);
                if (config == null)
                {
                    return false;
                }
                config.Enabled = true;
                if (attemptConnect)
                {
                    foreach (var other in _saved.Where(c => c != config))
                    {
                        other.Enabled = false;
                    }
                    if (WifiEnabled)
                    {
                        JoinLocked(Unquote(config.Ssid), config.NetworkId);
                    }
                }
                return true;
            });
        }

        public static bool Disable(int netId)
        {
            return Locked(() =>
            {
                var config = _saved.FirstOrDefault(c => c.NetworkId == netId);
                if (config == null)
                {
                    return false;
                }
                config.Enabled = false;
                if (CurrentNetworkId == netId)
                {
                    LeaveLocked();
                }
                return true;
            });
        }

        public static bool Reassociate()
        {
            return Locked(() =>
            {
                if (!WifiEnabled)
                {
                    return false;
                }
                if (CurrentNetwork == null)
                {
                    AutoJoinLocked();
                }
                else
                {
                    Broadcasts.Send(new Intent(NetworkStateChangedAction));
                }
                return true;
            });
        }
    }
}

namespace Android.Net.Wifi
{
    public class WifiNetworkSpecifier : NetworkSpecifier
    {
        internal string Ssid { get; set; }

        internal string Bssid { get; set; }

        internal string Passphrase { get; set; }

        public class Builder : Java.Lang.Object
        {
            private readonly WifiNetworkSpecifier _specifier = new WifiNetworkSpecifier();

            public Builder SetSsid(string ssid)
            {
                _specifier.Ssid = ssid;
                return this;
            }

            public Builder SetBssid(MacAddress bssid)
            {
                _specifier.Bssid = bssid.ToString();
                return this;
            }

            public Builder SetWpa2Passphrase(string passphrase)
            {
                _specifier.Passphrase = passphrase;
                return this;
            }

            /// <summary>
            /// The passphrase goes into the same field as SetWpa2Passphrase, so the security type
            /// is not kept and calling both is not rejected, unlike Android, whose Build throws
            /// when more than one security setting was invoked.
            /// </summary>
            public Builder SetWpa3Passphrase(string passphrase)
            {
                _specifier.Passphrase = passphrase;
                return this;
            }

            public NetworkSpecifier Build()
            {
                if (string.IsNullOrEmpty(_specifier.Ssid))
                {
                    throw new InvalidOperationException("One of setSsid() or setSsidPattern() must be invoked.");
                }
                return _specifier;
            }
        }
    }

    public class WifiConfiguration : Java.Lang.Object
    {
        public string Ssid { get; set; }

        public string Bssid { get; set; }

        public string PreSharedKey { get; set; }

        public int NetworkId { get; set; } = -1;

        public Java.Util.BitSet AllowedKeyManagement { get; private set; } = new Java.Util.BitSet();

        public Java.Util.BitSet AllowedGroupCiphers { get; private set; } = new Java.Util.BitSet();

        public Java.Util.BitSet AllowedPairwiseCiphers { get; private set; } = new Java.Util.BitSet();

        public Java.Util.BitSet AllowedProtocols { get; private set; } = new Java.Util.BitSet();

        internal bool Enabled { get; set; }

        internal WifiConfiguration Copy()
        {
            return new WifiConfiguration
            {
                Ssid = Ssid,
                Bssid = Bssid,
                PreSharedKey = PreSharedKey,
                NetworkId = NetworkId,
                AllowedKeyManagement = AllowedKeyManagement,
                AllowedGroupCiphers = AllowedGroupCiphers,
                AllowedPairwiseCiphers = AllowedPairwiseCiphers,
                AllowedProtocols = AllowedProtocols,
                Enabled = Enabled,
            };
        }
    }

    public class WifiInfo : Java.Lang.Object
    {
        internal WifiInfo(string ssid, int ipAddress, int networkId)
        {
            SSID = ssid;
            IpAddress = ipAddress;
            NetworkId = networkId;
        }

        /// <summary>The SSID in double quotes, or "&lt;unknown ssid&gt;".</summary>
        public string SSID { get; }

        /// <summary>IPv4 address, low byte first; 0 when not joined.</summary>
        public int IpAddress { get; }

        public int NetworkId { get; }
    }

    public class WifiManager : Java.Lang.Object
    {
        internal WifiManager()
        {
        }

        public bool IsWifiEnabled => NetworkState.Locked(() => NetworkState.WifiEnabled);

        /// <summary>From Android 10 apps can no longer switch Wi-Fi: nothing happens and false returns.</summary>
        public bool SetWifiEnabled(bool enabled) => StubHost.SdkInt < 29 && NetworkState.SetWifiEnabled(enabled);

        /// <summary>The joined network. Its SSID needs a location permission from Android 8.1 on.</summary>
        public WifiInfo ConnectionInfo
        {
            get
            {
                return NetworkState.Locked(() =>
                {
                    if (NetworkState.CurrentSsid == null)
                    {
                        return new WifiInfo("<unknown ssid>", 0, -1);
                    }
                    var mayKnow = StubHost.SdkInt < 27 || Permissions.IsGranted(Manifest.Permission.AccessFineLocation) || Permissions.IsGranted(Manifest.Permission.AccessCoarseLocation);
                    return new WifiInfo(mayKnow ? "\"" + NetworkState.CurrentSsid + "\"" : "<unknown ssid>", NetworkState.JoinedIpAddress, NetworkState.CurrentNetworkId);
                });
            }
        }

        /// <summary>Saved networks; from Android 10 apps get an empty list.</summary>
        public IList<WifiConfiguration> ConfiguredNetworks => StubHost.SdkInt >= 29 ? new List<WifiConfiguration>() : NetworkState.Saved();

        /// <summary>
        /// No scan runs: the results broadcast is sent at once on every call, while on Android it
        /// follows a real scan and calls are throttled from Android 9.
        /// </summary>
        public bool StartScan()
        {
            Broadcasts.Send(new Intent(NetworkState.ScanResultsAvailableAction));
            return true;
        }

        public bool Reassociate() => NetworkState.Reassociate();

        /// <summary>
        /// Unlike SetWifiEnabled and ConfiguredNetworks, this method and the other saved-network
        /// methods below make no Android 10 check, while Android returns -1 or false here for apps
        /// targeting Android 10 or later.
        /// </summary>
        public int AddNetwork(WifiConfiguration config) => NetworkState.Add(config);

        public int UpdateNetwork(WifiConfiguration config) => NetworkState.Update(config);

        public bool RemoveNetwork(int netId) => NetworkState.Remove(netId);

        public bool EnableNetwork(int netId, bool attemptConnect) => NetworkState.Enable(netId, attemptConnect);

        public bool DisableNetwork(int netId) => NetworkState.Disable(netId);

        public bool SaveConfiguration() => true;
    }
}
