/*
 * Turns each broadcast an Android BroadcastReceiver gets into a .NET event carrying its context
 * and intent, leaving any filtering by action to the registering code and its handlers.
 */
using System;
using Android.Content;

namespace FENLEDEX.Android.Models.Network
{
    public class CCWifiBroadcastReceiveEventArgs : EventArgs
    {
        public Context Context { get; set; }
        public Intent Intent { get; set; }
    }

    public class CCWifiBroadcastReceiver : BroadcastReceiver
    {
        public event EventHandler<CCWifiBroadcastReceiveEventArgs> OnReceiveWifiBroadcast;

        public override void OnReceive(Context context, Intent intent)
        {
            var args = new CCWifiBroadcastReceiveEventArgs
            {
                Context = context,
                Intent = intent
            };

            OnReceiveWifiBroadcast?.Invoke(this, args);
        }
    }
}
