// Stand-in for the device itself: where the phone keeps its storage, its screen metrics, its one main
// (UI) thread, and what the user answers to system prompts. Not part of Android's API: the phone host
// (stubs/Phone) sets these and reads what the app put on the "screen" (dialogs, notifications, activities
// of other apps it opened).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Android.App;
using Android.Content;

namespace Android
{
    public static class StubHost
    {
        private static string _dataRoot;

        /// <summary>
        /// The one folder under which the phone keeps everything: data/ (the app's private storage:
        /// files, cache, shared_prefs), sdcard/ (shared storage: Pictures, DCIM, Download ...; the media
        /// index lists the pictures found under it, an album per folder) and system/ (device id,
        /// granted permissions). Default: ./android-data under the host's base folder.
        /// As on Xamarin.Android, System.Environment.GetFolderPath(Personal) is in the app's files folder:
        /// setting this points HOME there (and makes its Documents folder, which .NET returns for Personal).
        /// </summary>
        public static string DataRoot
        {
            get
            {
                if (_dataRoot == null)
                {
                    DataRoot = Path.Combine(AppContext.BaseDirectory, "android-data");
                }
                return _dataRoot;
            }
            set
            {
                _dataRoot = Path.GetFullPath(value);
                Directory.CreateDirectory(Path.Combine(FilesDir, "Documents"));
                Directory.CreateDirectory(CacheDir);
                Directory.CreateDirectory(ExternalStorageDir);
                Directory.CreateDirectory(Path.Combine(_dataRoot, "system"));
                System.Environment.SetEnvironmentVariable("HOME", FilesDir);
            }
        }

        internal static string AppDataDir => Path.Combine(DataRoot, "data");
        internal static string FilesDir => Path.Combine(DataRoot, "data", "files");
        internal static string CacheDir => Path.Combine(DataRoot, "data", "cache");
        internal static string SharedPrefsDir => Path.Combine(DataRoot, "data", "shared_prefs");
        internal static string SystemDir => Path.Combine(DataRoot, "system");

        /// <summary>Shared storage (what Android calls /storage/emulated/0).</summary>
        public static string ExternalStorageDir => Path.Combine(DataRoot, "sdcard");

        /// <summary>Android API level the phone reports (Build.VERSION.SdkInt). Default 28.</summary>
        public static int SdkInt { get; set; } = 28;

        /// <summary>Screen size in pixels and density (pixels per dp).</summary>
        public static int ScreenWidthPixels { get; set; } = 1080;
        public static int ScreenHeightPixels { get; set; } = 1920;
        public static float Density { get; set; } = 3.0f;

        /// <summary>The app's package name; default: the namespace of the application class, lower case.</summary>
        public static string PackageName
        {
            get => _packageName ?? Application.Context?.GetType().Namespace?.ToLowerInvariant() ?? "app";
            set => _packageName = value;
        }
        private static string _packageName;

        /// <summary>
        /// Folders searched for the app's resources (drawable*/NAME.png|jpg|gif|webp, layout*/NAME.xml),
        /// the names coming from the app's Resource class. Default: Resources beside the application's
        /// assembly.
        /// </summary>
        public static IList<string> ResourceDirectories { get; } = new List<string>();

        /// <summary>
        /// What the user answers in the system permission dialog, per permission name. Default: allow.
        /// </summary>
        public static Func<string, bool> PermissionDialogAnswer { get; set; } = name => true;

        /// <summary>Raised (on the thread that failed) for an exception escaping a main-thread callback.
        /// With no handler the exception ends the process, as on Android.</summary>
        public static event EventHandler<UnhandledExceptionEventArgs> UnhandledException;

        internal static bool RaiseUnhandled(Exception e)
        {
            var handler = UnhandledException;
            if (handler == null)
            {
                return false;
            }
            handler(null, new UnhandledExceptionEventArgs(e, false));
            return true;
        }

        // ---- the main (UI) thread ----

        /// <summary>True on the phone's main thread.</summary>
        public static bool IsMainThread => MainThread.IsCurrent;

        /// <summary>Queues an action on the main thread.</summary>
        public static void Post(Action action) => MainThread.Post(action, 0, null);

        /// <summary>Runs an action on the main thread and waits for it (inline when already there).</summary>
        public static void Invoke(Action action) => MainThread.Invoke(action);

        /// <summary>Waits until the main thread has nothing due to run (delayed work that is not yet due
        /// does not count). False on timeout.</summary>
        public static bool WaitForIdle(TimeSpan timeout) => MainThread.WaitForIdle(timeout);

        // ---- the app's life ----

        /// <summary>Starts an activity of the app as the launcher does (an explicit intent in a new task;
        /// without an intent, the launcher's MAIN/LAUNCHER one). An intent given is delivered as it is,
        /// e.g. a share (ACTION_SEND with EXTRA_STREAM) from another app.</summary>
        public static void Launch(Type activityType, Intent intent = null)
        {
            intent ??= new Intent(Intent.ActionMain).AddCategory(Intent.CategoryLauncher);
            intent.SetComponentType(activityType);
            intent.AddFlags(ActivityFlags.NewTask);
            ActivityManager.Start(null, intent, -1);
        }

        /// <summary>The app's activities, bottom to top of the back stack.</summary>
        public static IReadOnlyList<Activity> Activities => ActivityManager.Snapshot();

        /// <summary>The activity on top (the one shown), or null.</summary>
        public static Activity TopActivity => ActivityManager.Top;

        /// <summary>Activities of other apps or of the system the app opened (browser, settings panel,
        /// share chooser ...), topmost last. Finish one to return to the app.</summary>
        public static IReadOnlyList<ExternalActivity> ExternalActivities => ActivityManager.Externals();

        /// <summary>Other apps installed on the phone (none unless a run adds them): intents naming one of them, or
        /// matching its actions and schemes, reach it (PackageManager queries list it; a start shows it in
        /// ExternalActivities under its package name).</summary>
        public static IList<InstalledApp> InstalledApps { get; } = new List<InstalledApp>();

        /// <summary>Dialogs currently shown, topmost last.</summary>
        public static IReadOnlyList<AlertDialog> Dialogs
        {
            get { lock (_dialogs) { return _dialogs.ToList(); } }
        }
        internal static readonly List<AlertDialog> _dialogs = new List<AlertDialog>();

        /// <summary>Notifications posted to the status bar, by id.</summary>
        public static IReadOnlyDictionary<int, Notification> Notifications
        {
            get { lock (_notifications) { return new Dictionary<int, Notification>(_notifications); } }
        }
        internal static readonly Dictionary<int, Notification> _notifications = new Dictionary<int, Notification>();

        /// <summary>The Back key: goes to the top dialog when one is shown, else to the top activity.</summary>
        public static void PressBack()
        {
            Post(() =>
            {
                var dialog = Dialogs.LastOrDefault();
                if (dialog != null)
                {
                    dialog.DispatchKeyEvent(new Views.KeyEvent(Views.KeyEventActions.Down, Views.Keycode.Back));
                    dialog.DispatchKeyEvent(new Views.KeyEvent(Views.KeyEventActions.Up, Views.Keycode.Back));
                    return;
                }
                ActivityManager.Top?.OnBackPressed();
            });
        }

        // ---- the radio ----

        /// <summary>Name of the network interface the Wi-Fi network is reported on (LinkProperties);
        /// default: the first interface that is up, not loopback, and has an IPv4 address.</summary>
        public static string WifiInterfaceName
        {
            get => _wifiInterfaceName ??= Net.NetworkState.DefaultInterfaceName();
            set => _wifiInterfaceName = value;
        }
        private static string _wifiInterfaceName;

        /// <summary>SSID of the network the phone is joined to when it starts (a saved network).</summary>
        public static string HomeWifiSsid
        {
            get => Net.NetworkState.HomeSsid;
            set => Net.NetworkState.HomeSsid = value;
        }

        /// <summary>SSID of the Wi-Fi network currently joined, or null.</summary>
        public static string CurrentWifiSsid => Net.NetworkState.CurrentSsid;
    }

    /// <summary>An app of the phone: the activity that takes the actions (with data of the schemes, when given).</summary>
    public sealed class InstalledApp
    {
        public InstalledApp(string package, string activityClass, string[] actions, string[] schemes)
        {
            Package = package;
            ActivityClass = activityClass;
            Actions = actions ?? new string[0];
            Schemes = schemes ?? new string[0];
        }

        public string Package { get; }

        public string ActivityClass { get; }

        public IReadOnlyList<string> Actions { get; }

        public IReadOnlyList<string> Schemes { get; }

        /// <summary>An explicit intent names its activity; an implicit one has one of its actions and, when
        /// it carries data, one of its schemes (a filter with schemes takes no intent without data).</summary>
        internal bool Takes(Intent intent)
        {
            if (intent.ComponentClassName != null)
            {
                return intent.ComponentPackage == Package && intent.ComponentClassName == ActivityClass;
            }
            if ((intent.Package != null && intent.Package != Package) || !Actions.Contains(intent.Action))
            {
                return false;
            }
            return intent.Data == null ? Schemes.Count == 0 : Schemes.Contains(intent.Data.Scheme);
        }
    }
}
