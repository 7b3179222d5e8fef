// Stand-in for Android's activity manager: it resolves intents (the app's own activities by their
// [Activity]/[IntentFilter] attributes, then the phone's system apps, then the other apps installed),
// keeps the back stack and runs each activity's lifecycle on the main thread in Android's order
// (A.onPause, B.onCreate/onStart/onResume, A.onStop; results are delivered before the caller resumes).
// Activities of other apps are "external": they cover the app until the host finishes them. Also the
// runtime permissions (granted ones kept in system/granted_permissions; the system dialog answered by
// StubHost.PermissionDialogAnswer).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Android.App;
using Android.Content;
using Android.Content.PM;

namespace Android
{
    /// <summary>An activity of another app or of the system the app started (browser, settings panel,
    /// share chooser). It covers the app until Finish is called.</summary>
    public sealed class ExternalActivity
    {
        internal ExternalActivity(string handler, Intent intent, Activity caller, int requestCode)
        {
            Handler = handler;
            Intent = intent;
            Caller = caller;
            RequestCode = requestCode;
        }

        /// <summary>What shows it: "browser", "store", "settings", "chooser" or an installed app's package name.</summary>
        public string Handler { get; }

        public Intent Intent { get; }

        internal Activity Caller { get; }

        internal int RequestCode { get; }

        /// <summary>Closes it (as its Back key would) and returns to the app with this result.</summary>
        public void Finish(Result resultCode = Result.Canceled, Intent data = null) => ActivityManager.FinishExternal(this, resultCode, data);

        public override string ToString() => Handler + ": " + Intent;
    }

    internal static class ActivityManager
    {
        private static readonly object _lock = new object();
        private static readonly List<Activity> _stack = new List<Activity>();
        private static readonly List<ExternalActivity> _externals = new List<ExternalActivity>();

        static ActivityManager()
        {
            // Xamarin.Essentials' Browser.OpenAsync starts the phone's browser (ACTION_VIEW), as on Android.
            Xamarin.Essentials.Browser.Opened += (uri, mode) => Start(Top, new Intent(Intent.ActionView, Net.Uri.Parse(uri.ToString())).AddFlags(ActivityFlags.NewTask), -1);
        }

        public static Activity Top
        {
            get { lock (_lock) { return _stack.LastOrDefault(); } }
        }

        public static IReadOnlyList<Activity> Snapshot()
        {
            lock (_lock) { return _stack.ToList(); }
        }

        public static IReadOnlyList<ExternalActivity> Externals()
        {
            lock (_lock) { return _externals.ToList(); }
        }

        /// <summary>The Java class name of an activity: its [Activity(Name=...)], else the .NET name.</summary>
        public static string JavaName(Type type) => type.GetCustomAttribute<ActivityAttribute>()?.Name ?? type.FullName;

        private static IEnumerable<Type> OwnActivityTypes()
        {
            var assemblies = new List<Assembly>();
            if (Application.Context != null)
            {
                assemblies.Add(Application.Context.GetType().Assembly);
            }
            assemblies.AddRange(Snapshot().Select(a => a.GetType().Assembly));
            foreach (var assembly in assemblies.Distinct())
            {
                foreach (var type in assembly.GetTypes())
                {
                    if (typeof(Activity).IsAssignableFrom(type) && !type.IsAbstract && type.GetCustomAttribute<ActivityAttribute>() != null)
                    {
                        yield return type;
                    }
                }
            }
        }

        public static IEnumerable<Type> ResolveOwn(Intent intent)
        {
            if (intent.ComponentType != null)
            {
                return new[] { intent.ComponentType };
            }
            if (intent.ComponentClassName != null)
            {
                return intent.ComponentPackage != StubHost.PackageName ? new Type[0] : OwnActivityTypes().Where(t => JavaName(t) == intent.ComponentClassName).Take(1).ToList();
            }
            if (intent.Package != null && intent.Package != StubHost.PackageName)
            {
                return new Type[0];
            }
            return OwnActivityTypes().Where(t => t.GetCustomAttributes<IntentFilterAttribute>().Any(f => Matches(f, intent))).ToList();
        }

        private static bool Matches(IntentFilterAttribute filter, Intent intent)
        {
            // An intent with no action matches no filter here, while Android lets it pass the
            // action test of any filter that lists at least one action.
            if (intent.Action == null || filter.Actions == null || !filter.Actions.Contains(intent.Action))
            {
                return false;
            }
            // An implicit start always asks for the default category as well.
            var categories = (intent.Categories ?? new string[0]).Append(Intent.CategoryDefault).Distinct();
            if (categories.Any(c => filter.Categories == null || !filter.Categories.Contains(c)))
            {
                return false;
            }
            // Only schemes and MIME types are compared here. Hosts, ports and paths that a filter
            // names are ignored, so a filter limited to one https host takes every https link,
            // where Android also checks the URI's authority and path.
            var schemes = (filter.DataSchemes ?? new string[0]).Concat(filter.DataScheme == null ? new string[0] : new[] { filter.DataScheme }).ToList();
            var types = (filter.DataMimeTypes ?? new string[0]).Concat(filter.DataMimeType == null ? new string[0] : new[] { filter.DataMimeType }).ToList();
            if (intent.Type != null)
            {
                return types.Any(t => MimeMatches(t, intent.Type));
            }
            if (intent.Data != null)
            {
                return types.Count == 0 && schemes.Contains(intent.Data.Scheme);
            }
            return schemes.Count == 0 && types.Count == 0;
        }

        private static bool MimeMatches(string pattern, string type)
        {
            if (pattern == "*/*" || pattern == type)
            {
                return true;
            }
            return pattern.EndsWith("/*") && type.StartsWith(pattern.Substring(0, pattern.Length - 1));
        }

        /// <summary>The phone's own apps that take the intent: a browser, the app store (market:), the settings panels, the chooser.</summary>
        public static IEnumerable<string> ResolveSystem(Intent intent)
        {
            if (intent.ComponentClassName != null || (intent.Package != null && intent.Package != "com.android.settings"))
            {
                yield break;
            }
            var scheme = intent.Data?.Scheme?.ToLowerInvariant();
            if (intent.Action == Intent.ActionView && (scheme == "http" || scheme == "https"))
            {
                yield return "browser";
            }
            else if (intent.Action == Intent.ActionView && scheme == "market")
            {
                yield return "store";
            }
            else if (intent.Action != null && intent.Action.StartsWith("android.settings."))
            {
                yield return "settings";
            }
            else if (intent.Action == Intent.ActionChooser)
            {
                yield return "chooser";
            }
        }

        public static IEnumerable<InstalledApp> ResolveInstalled(Intent intent) => StubHost.InstalledApps.Where(a => a.Takes(intent)).ToList();

        public static void Start(Context from, Intent intent, int requestCode)
        {
            if (intent == null)
            {
                throw new ArgumentNullException(nameof(intent));
            }
            var caller = from as Activity;
            var own = ResolveOwn(intent).FirstOrDefault();
            if (own != null)
            {
                if (caller == null && from != null && (intent.Flags & ActivityFlags.NewTask) == 0)
                {
                    throw new Util.AndroidRuntimeException("Calling startActivity() from outside of an Activity context requires the FLAG_ACTIVITY_NEW_TASK flag.");
                }
                var copy = new Intent(intent);
                MainThread.Post(() => Launch(own, copy, caller, requestCode), 0, null);
                return;
            }
            var system = ResolveSystem(intent).FirstOrDefault() ?? ResolveInstalled(intent).FirstOrDefault()?.Package;
            if (system == null)
            {
                throw new ActivityNotFoundException("No Activity found to handle " + intent);
            }
            var external = new ExternalActivity(system, new Intent(intent), caller, requestCode);
            MainThread.Post(() =>
            {
                var top = Top;
                lock (_lock)
                {
                    _externals.Add(external);
                }
                if (top != null && top.State == Activity.LifecycleState.Resumed)
                {
                    top.PerformPause();
                    top.PerformStop();
                }
            }, 0, null);
        }

        private static void Launch(Type type, Intent intent, Activity caller, int requestCode)
        {
            var mode = type.GetCustomAttribute<ActivityAttribute>()?.LaunchMode ?? LaunchMode.Multiple;
            var top = Top;
            Activity existing = null;
            lock (_lock)
            {
                // Unlike Android, SingleTask and SingleInstance activities share this one back
                // stack instead of getting their own task. ClearTop on a standard activity without
                // the SingleTop flag reuses the old instance through OnNewIntent, where Android
                // finishes it and creates a new one.
                if (mode == LaunchMode.SingleTask || mode == LaunchMode.SingleInstance || (intent.Flags & ActivityFlags.ClearTop) != 0)
                {
                    existing = _stack.LastOrDefault(a => a.GetType() == type);
                }
                else if ((mode == LaunchMode.SingleTop || (intent.Flags & ActivityFlags.SingleTop) != 0) && top?.GetType() == type)
                {
                    existing = top;
                }
            }
            if (existing != null)
            {
                // The activities above it are finished and it takes the new intent.
                List<Activity> above;
                lock (_lock)
                {
                    above = _stack.Skip(_stack.IndexOf(existing) + 1).Reverse().ToList();
                }
                foreach (var a in above)
                {
                    if (a.State == Activity.LifecycleState.Resumed)
                    {
                        a.PerformPause();
                    }
                    lock (_lock)
                    {
                        _stack.Remove(a);
                    }
                    a.PerformStop();
                    a.PerformDestroy();
                }
                if (existing.State == Activity.LifecycleState.Resumed)
                {
                    existing.PerformPause();
                    existing.PerformNewIntent(intent);
                    existing.PerformResume();
                }
                else
                {
                    existing.PerformNewIntent(intent);
                    if (existing.State == Activity.LifecycleState.Stopped)
                    {
                        existing.PerformRestart();
                        existing.PerformStart();
                    }
                    existing.PerformResume();
                }
                return;
            }
            var activity = (Activity)Activator.CreateInstance(type, true);
            activity.Intent = intent;
            activity.Caller = caller;
            activity.RequestCode = requestCode;
            if (top != null && top.State == Activity.LifecycleState.Resumed)
            {
                top.PerformPause();
            }
            lock (_lock)
            {
                _stack.Add(activity);
            }
            activity.PerformCreate(null);
            if (activity.IsFinishing)
            {
                // Finished in OnCreate: it never shows, the one below comes back.
                return;
            }
            activity.PerformStart();
            activity.PerformResume();
            if (top != null && !top.IsFinishing && top.State == Activity.LifecycleState.Paused)
            {
                top.PerformStop();
            }
        }

        public static void Finish(Activity activity)
        {
            MainThread.Post(() =>
            {
                bool wasTop;
                lock (_lock)
                {
                    if (!_stack.Contains(activity))
                    {
                        return;
                    }
                    wasTop = _stack.Last() == activity && _externals.Count == 0;
                    _stack.Remove(activity);
                }
                if (activity.State == Activity.LifecycleState.Resumed)
                {
                    activity.PerformPause();
                }
                var below = Top;
                if (wasTop && below != null)
                {
                    if (activity.Caller == below && activity.RequestCode >= 0)
                    {
                        below.PerformActivityResult(activity.RequestCode, activity.ResultCode, activity.ResultData);
                    }
                    if (below.State == Activity.LifecycleState.Stopped)
                    {
                        below.PerformRestart();
                        below.PerformStart();
                    }
                    if (below.State != Activity.LifecycleState.Resumed)
                    {
                        below.PerformResume();
                    }
                }
                if (activity.State != Activity.LifecycleState.Stopped && activity.State != Activity.LifecycleState.Created)
                {
                    activity.PerformStop();
                }
                activity.PerformDestroy();
            }, 0, null);
        }

        public static void FinishExternal(ExternalActivity external, Result resultCode, Intent data)
        {
            MainThread.Post(() =>
            {
                lock (_lock)
                {
                    if (!_externals.Remove(external) || _externals.Count > 0)
                    {
                        return;
                    }
                }
                var top = Top;
                if (top == null)
                {
                    return;
                }
                if (external.Caller == top && external.RequestCode >= 0)
                {
                    top.PerformActivityResult(external.RequestCode, resultCode, data);
                }
                if (top.State == Activity.LifecycleState.Stopped)
                {
                    top.PerformRestart();
                    top.PerformStart();
                }
                if (top.State != Activity.LifecycleState.Resumed)
                {
                    top.PerformResume();
                }
            }, 0, null);
        }
    }

    /// <summary>Runtime permissions: granted ones are remembered in system/granted_permissions; the
    /// system dialog's answer comes from StubHost.PermissionDialogAnswer.</summary>
    internal static class Permissions
    {
        private static readonly string[] Normal =
        {
            Manifest.Permission.AccessNetworkState, Manifest.Permission.AccessWifiState, Manifest.Permission.ChangeWifiState,
            Manifest.Permission.Internet, Manifest.Permission.Flashlight,
        };

        private static readonly HashSet<string> _denied = new HashSet<string>();
        private static HashSet<string> _granted;

        private static string FilePath => System.IO.Path.Combine(StubHost.SystemDir, "granted_permissions");

        private static HashSet<string> Granted
        {
            get
            {
                if (_granted == null)
                {
                    _granted = System.IO.File.Exists(FilePath) ? new HashSet<string>(System.IO.File.ReadAllLines(FilePath).Where(l => l.Length > 0)) : new HashSet<string>();
                }
                return _granted;
            }
        }

        public static bool IsGranted(string permission)
        {
            lock (_denied)
            {
                // Neither the normal list nor the pre-23 rule checks the manifest, so a permission
                // the app never declared still counts as granted here, while Android reports
                // undeclared permissions as denied.
                if (Normal.Contains(permission) || StubHost.SdkInt < 23)
                {
                    return true;
                }
                if (permission == Manifest.Permission.PostNotifications && StubHost.SdkInt < 33)
                {
                    return true;
                }
                return Granted.Contains(permission);
            }
        }

        public static bool ShouldShowRationale(string permission)
        {
            lock (_denied)
            {
                // Stays true after any number of denials, while from Android 11 on a second denial
                // of the same permission stops the system dialog and makes this check return
                // false.
                return _denied.Contains(permission) && !IsGranted(permission);
            }
        }

        public static void Request(Activity activity, string[] permissions, int requestCode)
        {
            MainThread.Post(() =>
            {
                var results = new Permission[permissions.Length];
                lock (_denied)
                {
                    for (var i = 0; i < permissions.Length; i++)
                    {
                        var p = permissions[i];
                        // Every permission not yet granted goes to the dialog answer again. There
                        // is no "don't ask again" state that would deny it at once without a
                        // dialog, as Android has.
                        var ok = IsGranted(p) || StubHost.PermissionDialogAnswer(p);
                        results[i] = ok ? Permission.Granted : Permission.Denied;
                        if (ok)
                        {
                            _denied.Remove(p);
                            Granted.Add(p);
                        }
                        else
                        {
                            _denied.Add(p);
                        }
                    }
                    System.IO.File.WriteAllLines(FilePath, Granted);
                }
                activity.OnRequestPermissionsResult(requestCode, permissions, results);
            }, 0, null);
        }
    }
}
