// Stand-in for Xamarin.Essentials.Connectivity, ConnectivityChangedEventArgs and NetworkAccess. The host
// sets the network access through SetNetworkAccess; a change raises ConnectivityChanged at once on the
// setting thread.
using System;

namespace Xamarin.Essentials
{
    public enum NetworkAccess
    {
        Unknown = 0,
        None = 1,
        Local = 2,
        ConstrainedInternet = 3,
        Internet = 4,
    }

    public class ConnectivityChangedEventArgs : EventArgs
    {
        public ConnectivityChangedEventArgs(NetworkAccess access)
        {
            NetworkAccess = access;
        }

        public NetworkAccess NetworkAccess { get; }
    }

    public static class Connectivity
    {
        private static readonly object _lock = new object();
        private static NetworkAccess _networkAccess = NetworkAccess.Unknown;

        public static event EventHandler<ConnectivityChangedEventArgs> ConnectivityChanged;

        /// <summary>Unknown until the host sets it.</summary>
        public static NetworkAccess NetworkAccess
        {
            get
            {
                lock (_lock)
                {
                    return _networkAccess;
                }
            }
        }

        public static void SetNetworkAccess(NetworkAccess access)
        {
            lock (_lock)
            {
                if (_networkAccess == access)
                {
                    return;
                }
                _networkAccess = access;
            }
            ConnectivityChanged?.Invoke(null, new ConnectivityChangedEventArgs(access));
        }
    }
}
