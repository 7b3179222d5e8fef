// Stand-in for Google Play services and Firebase. This phone has no Google Play services: the
// availability check says so, analytics events are printed and kept (FirebaseAnalytics.Logged), not sent,
// and push messages arrive only when the host delivers one (FirebaseMessaging.Deliver, a message built from a Bundle as Firebase does).
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Android.App;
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

        private bool _collectionEnabled = true;

        /// <summary>Every event the app logged, as "name key=value ...", in order; those logged while collection
        /// was off (Firebase would drop them) start with "(collection off) ".</summary>
        public static IReadOnlyList<string> Logged
        {
            get { lock (_logged) { return _logged.ToList(); } }
        }
        private static readonly List<string> _logged = new List<string>();

        public void SetAnalyticsCollectionEnabled(bool enabled)
        {
            _collectionEnabled = enabled;
        }

        public void LogEvent(string name, Bundle @params)
        {
            var line = (_collectionEnabled ? "" : "(collection off) ") + name + string.Concat(@params.KeySet().Select(k => " " + k + "=" + @params.Get(k)));
            lock (_logged)
            {
                _logged.Add(line);
            }
            System.Console.WriteLine("analytics: " + line);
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

        private static int _notificationId = -1;

        /// <summary>A message arrives from Firebase's servers (the host plays them). With the app in the foreground its
        /// messaging service (the one filtering com.google.firebase.MESSAGING_EVENT) gets it in OnMessageReceived, on a
        /// worker thread; otherwise Firebase posts its notification part itself, opening the launcher activity with the
        /// data as extras. Returns when the service is done.</summary>
        public static void Deliver(Bundle bundle)
        {
            var message = new RemoteMessage(bundle);
            var types = Application.Context.GetType().Assembly.GetTypes();
            if (Android.ActivityManager.Top?.State == Activity.LifecycleState.Resumed)
            {
                var service = types.First(t => typeof(FirebaseMessagingService).IsAssignableFrom(t)
                    && t.GetCustomAttributes<IntentFilterAttribute>().Any(f => f.Actions.Contains("com.google.firebase.MESSAGING_EVENT")));
                System.Threading.Tasks.Task.Run(() => ((FirebaseMessagingService)System.Activator.CreateInstance(service)).OnMessageReceived(message)).Wait();
                return;
            }
            var notification = message.GetNotification();
            if (notification == null)
            {
                return;
            }
            var intent = new Intent(Intent.ActionMain).AddCategory(Intent.CategoryLauncher);
            intent.SetComponentType(types.First(t => t.GetCustomAttribute<ActivityAttribute>()?.MainLauncher == true));
            foreach (var entry in message.Data)
            {
                intent.PutExtra(entry.Key, entry.Value);
            }
            ((NotificationManager)Application.Context.GetSystemService(Context.NotificationService)).Notify(_notificationId--, new Android.App.Notification
            {
                ChannelId = notification.ChannelId,
                Title = notification.Title,
                Text = notification.Body,
                AutoCancel = true,
                ContentIntent = PendingIntent.GetActivity(Application.Context, 0, intent, PendingIntentFlags.Immutable),
            });
        }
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
