/*
 * Adapts ConnectivityManager.NetworkCallback to .NET handlers. Each of OnAvailable, OnLost and
 * OnUnavailable calls the base method and then invokes its matching delegate, with the network
 * wrapped in CCWifiNetworkAvailableEventArgs. OnUnavailable has no network, so its argument
 * carries null.
 */
using System;
using Android.Net;

namespace FENLEDEX.Android.Models.Network
{
    public class CCWifiNetworkAvailableEventArgs : EventArgs
    {
        public CCWifiNetworkAvailableEventArgs(global::Android.Net.Network network)
        {
            ANetwork = network;
        }
        public global::Android.Net.Network ANetwork { get; private set; }
    }

    public class CCWifiNetworkCallback : ConnectivityManager.NetworkCallback
    {
        /// <summary>
        /// Public delegate fields rather than events, so owners attach with += and must detach with
        /// -= before dropping the callback.
        /// </summary>
        public EventHandler<CCWifiNetworkAvailableEventArgs> OnNetworkAvailable;
        public EventHandler<CCWifiNetworkAvailableEventArgs> OnNetworkLost;
        public EventHandler<CCWifiNetworkAvailableEventArgs> OnNetworkUnavailable;

        public override void OnAvailable(global::Android.Net.Network network)
        {
            base.OnAvailable(network);
            OnNetworkAvailable?.Invoke(this, new CCWifiNetworkAvailableEventArgs(network));
        }

        public override void OnLost(global::Android.Net.Network network)
        {
            base.OnLost(network);
            OnNetworkLost?.Invoke(this, new CCWifiNetworkAvailableEventArgs(network));
        }

        public override void OnUnavailable()
        {
            base.OnUnavailable();
            OnNetworkUnavailable?.Invoke(this, new CCWifiNetworkAvailableEventArgs(null));
        }
    }
}
