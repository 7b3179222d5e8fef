/*
 * Receives Firebase Cloud Messaging deliveries through the exported service and its
 * MESSAGING_EVENT filter. Each message carrying a notification payload becomes a local
 * notification that opens MainActivity, with the message's data pairs passed as intent extras. A
 * static counter supplies both the pending-intent request code and the notification ID, so
 * successive notifications neither replace each other nor share a pending intent.
 */
using Android.App;
using Android.Content;
using AndroidX.Core.App;
using Firebase.Messaging;
using FENLEDEX.Library.Log;

namespace FENLEDEX.Android.Models.Messaging
{
    [Service(Exported = true)]
    [IntentFilter(new[] { "com.google.firebase.MESSAGING_EVENT" })]
    public class FENLEDEXFirebaseMessagingService : FirebaseMessagingService
    {
        // Shared by every instance and advanced after each posted notification; for example, the
        // first message uses 0 and the next uses 1.
        internal static int Messaging_NotificationID = 0;

        /// <summary>
        /// Called when a new token is issued.
        /// </summary>
        /// <param name="token">Token.</param>
        public override void OnNewToken(string token)
        {
            base.OnNewToken(token);
        }

        /// <summary>
        /// Notification received.
        /// </summary>
        /// <param name="message">Message.</param>
        public override void OnMessageReceived(RemoteMessage message)
        {
            this.SendNotification(message);
        }

        /// <summary>
        /// OnDeletedMessages is called when a large number of pending messages are deleted.
        /// </summary>
        public override void OnDeletedMessages()
        {
        }

        /// <summary>
        /// Sends the notification
        /// </summary>
        /// <param name="message"></param>
        private void SendNotification(RemoteMessage message)
        {
            // Data-only messages carry no notification payload and end here without any
            // notification.
            if (message.GetNotification() == null)
            {
                return;
            }

            Intent intent = new Intent(this, typeof(MainActivity));
            // ClearTop closes any activities stacked above an existing MainActivity in the task
            // instead of piling another copy on top.
            intent.AddFlags(ActivityFlags.ClearTop);
            foreach (var key in message.Data.Keys)
            {
                intent.PutExtra(key, message.Data[key]);
            }

            // OneShot lets the pending intent fire once, and Immutable keeps its extras from being
            // altered by whoever fires it. The request code equals the notification ID, so each
            // notification gets its own pending intent rather than reusing an earlier one with
            // different extras.
            PendingIntent resultIntent = PendingIntent.GetActivity(this, Messaging_NotificationID, intent,
                                                                   PendingIntentFlags.Immutable | PendingIntentFlags.OneShot);
            var notificationBuilder = new NotificationCompat.Builder(this, message.GetNotification().ChannelId)
                .SetSmallIcon(Resource.Drawable.icon)
                .SetContentTitle(message.GetNotification().Title)
                .SetContentText(message.GetNotification().Body)
                .SetAutoCancel(true)
                .SetContentIntent(resultIntent);

            NotificationManagerCompat notificationManager = NotificationManagerCompat.From(this);
            // The postfix increment posts with the current ID, then advances it for the next
            // message.
            notificationManager.Notify(Messaging_NotificationID++, notificationBuilder.Build());
        }
    }
}
