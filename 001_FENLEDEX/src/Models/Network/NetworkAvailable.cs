/*
 * Tracks whether the network is usable in the static IsAbailable flag and lets callers subscribe
 * to changes or block on them. The static constructor hooks Xamarin.Essentials connectivity
 * changes to update the flag. The AvailablityChanged event subscribes to the same source only
 * while it has handlers and passes the current flag to them. The two wait methods add a temporary
 * handler, block until the wanted state or a timeout, then remove it.
 */
using System;
using System.Runtime.CompilerServices;
using System.Threading;
using Xamarin.Essentials;

namespace FENLEDEX.Models.Network
{
    public class NetworkStatusChangedArgs : EventArgs {
        public NetworkStatusChangedArgs(bool isAvailable)
        {
            IsAvaliable = isAvailable;
        }

        public bool IsAvaliable
        {
            get;
            private set;
        }
    }

    public delegate void NetworkAvailableChangedHandler(object sender, NetworkStatusChangedArgs e);

    public static class NetworkAvailable
    {
        /// <summary>
        /// 接続状態変更時に利用可否を更新するハンドラ
        /// </summary>
        private static EventHandler<ConnectivityChangedEventArgs> connectChangedHandler;

        /// <summary>
        /// ネットワーク利用可能・不可能を変更したときに呼び出すデリゲートを定義する
        /// </summary>
        private static NetworkAvailableChangedHandler appendProcessHandler;

        /// <summary>
        /// Starts as true before any connectivity change has been seen, whatever the actual state.
        /// </summary>
        public static bool IsAbailable { get; private set; } = true;

        static NetworkAvailable()
        {
            connectChangedHandler = new EventHandler<ConnectivityChangedEventArgs>((object sender, ConnectivityChangedEventArgs e) => {
                // Local, constrained and full internet access count as available; Unknown, None
                // and any other value count as unavailable.
                switch (e.NetworkAccess)
                {
                    case NetworkAccess.Unknown:
                    case NetworkAccess.None:
                        IsAbailable = false;
                        break;
                    case NetworkAccess.Local:
                    case NetworkAccess.ConstrainedInternet:
                    case NetworkAccess.Internet:
                        IsAbailable = true;
                        break;
                    default:
                        IsAbailable = false;
                        break;
                }
            });

            Connectivity.ConnectivityChanged += connectChangedHandler;
        }

        public static event NetworkAvailableChangedHandler AvailablityChanged {
            // Synchronized makes concurrent add and remove calls take a lock, so the connectivity
            // hook is attached and detached consistently with the handler list.
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                // The source is hooked only for the first handler, so DoAbailabilityChanged is
                // attached at most once.
                if (appendProcessHandler == null)
                {
                    Connectivity.ConnectivityChanged += DoAbailabilityChanged;
                }

                appendProcessHandler += value;
            }

            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                appendProcessHandler -= value;

                if (appendProcessHandler == null)
                {
                    Connectivity.ConnectivityChanged -= DoAbailabilityChanged;
                }
            }
        }

        /// <summary>
        /// ネットワークが接続される（利用可能になる）のを待つ
        /// </summary>
        /// <param name="millisecondsTimeout">タイムアウト（ミリ秒）</param>
        public static void WaitForNetwrokAvailable(int millisecondsTimeout)
        {
            // ManualReset keeps the handle signalled once set, so a change that arrives between
            // subscribing and waiting is not missed.
            using (EventWaitHandle wait_for_network_handler = new EventWaitHandle(false, EventResetMode.ManualReset))
            {

                NetworkAvailableChangedHandler wait_for_network_available = new NetworkAvailableChangedHandler(((sender, e) =>
                {
                    if (e.IsAvaliable)
                    {
                        wait_for_network_handler.Set();
                    }
                }));

                // Subscribing before the flag is checked closes the gap in which the network could
                // come up unnoticed.
                AvailablityChanged += wait_for_network_available;

                if (!IsAbailable)
                {
                    // Returns on a report of availability or after the timeout; callers learn
                    // which only by reading IsAbailable afterwards.
                    wait_for_network_handler.WaitOne(millisecondsTimeout);
                }

                AvailablityChanged -= wait_for_network_available;
            }
        }

        /// <summary>
        /// ネットワークが切断される（利用不可能になる）のを待つ
        /// </summary>
        /// <param name="millisecondsTimeout">タイムアウト（ミリ秒）</param>
        public static void WaitForNetwrokUnavailable(int millisecondsTimeout)
        {
            using (EventWaitHandle wait_for_network_handler = new EventWaitHandle(false, EventResetMode.ManualReset))
            {

                NetworkAvailableChangedHandler wait_for_network_available = new NetworkAvailableChangedHandler(((sender, e) =>
                {
                    if (!e.IsAvaliable)
                    {
                        wait_for_network_handler.Set();
                    }
                }));

                AvailablityChanged += wait_for_network_available;

                // Mirror of WaitForNetwrokAvailable: it waits only while the flag is true and is
                // released by a report of unavailability or the timeout.
                if (IsAbailable)
                {
                    wait_for_network_handler.WaitOne(millisecondsTimeout);
                }

                AvailablityChanged -= wait_for_network_available;
            }
        }

        private static void DoAbailabilityChanged(object sender, ConnectivityChangedEventArgs e) {
            // Reports IsAbailable rather than e.NetworkAccess. It relies on the flag handler,
            // subscribed earlier in the static constructor, having already run for this change.
            appendProcessHandler?.Invoke(sender, new NetworkStatusChangedArgs(IsAbailable));
        }
    }
}
