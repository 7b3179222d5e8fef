// Stand-in for Google Play services and Firebase. This phone has no Google Play services: the
// availability check says so, analytics record nothing and no push message arrives (the messaging
// service's hooks are there for the host to call, with a message built from a Bundle as Firebase does).
using System.Collections.Generic;
using Android.Content;
using Android.OS;

namespace Android.Gms.Common
{
    public static class ConnectionResult
    {
        public const int Success = 0;
        public const int ServiceMissing = 1;
    }

    public class GoogleApiAvailability : Java.Lang.Object
    {
        private GoogleApiAvailability()
        {
        }

        public static GoogleApiAvailability Instance { get; } = new GoogleApiAvailability();

        public int IsGooglePlayServicesAvailable(Context context) => ConnectionResult.ServiceMissing;
    }
}

namespace Firebase.Analytics
{
    public sealed class FirebaseAnalytics : Java.Lang.Object
    {
        private static readonly FirebaseAnalytics _instance = new FirebaseAnalytics();

        private FirebaseAnalytics()
        {
        }

        public static FirebaseAnalytics GetInstance(Context context) => _instance;

        public void SetAnalyticsCollectionEnabled(bool enabled)
        {
        }

        public void LogEvent(string name, Bundle @params)
        {
        }

        public void SetUserProperty(string name, string value)
        {
        }
    }
}

namespace Firebase.Messaging
{
    public sealed class FirebaseMessaging : Java.Lang.Object
    {
        private FirebaseMessaging()
        {
        }

        public static FirebaseMessaging Instance { get; } = new FirebaseMessaging();

        public bool AutoInitEnabled { get; set; }
    }

    public class FirebaseMessagingService : Android.App.Service
    {
        public virtual void OnNewToken(string token)
        {
        }

        public virtual void OnMessageReceived(RemoteMessage message)
        {
        }

        public virtual void OnDeletedMessages()
        {
        }
    }

    public sealed class RemoteMessage : Java.Lang.Object
    {
        private readonly Notification _notification;

        /// <summary>A message as Firebase delivers it: "gcm.notification.*" keys make its notification
        /// part, the other keys (not "google."/"gcm.") its data.</summary>
        public RemoteMessage(Bundle bundle)
        {
            var data = new Dictionary<string, string>();
            foreach (var key in bundle.KeySet())
            {
                if (!key.StartsWith("google.") && !key.StartsWith("gcm.") && key != "from" && key != "collapse_key")
                {
                    data[key] = bundle.GetString(key);
                }
            }
            Data = data;
            if (bundle.ContainsKey("gcm.notification.title") || bundle.ContainsKey("gcm.notification.body"))
            {
                _notification = new Notification(bundle.GetString("gcm.notification.android_channel_id"), bundle.GetString("gcm.notification.title"), bundle.GetString("gcm.notification.body"));
            }
        }

        public IDictionary<string, string> Data { get; }

        public Notification GetNotification() => _notification;

        public sealed class Notification : Java.Lang.Object
        {
            internal Notification(string channelId, string title, string body)
            {
                ChannelId = channelId;
                Title = title;
                Body = body;
            }

            public string ChannelId { get; }

            public string Title { get; }

            public string Body { get; }
        }
    }
}
