// Stand-in for Android.Content.PM: the package manager answers which activities can take an intent, from
// the app's own activities (their [Activity] and [IntentFilter] attributes) and the phone's system apps
// (a browser for web links, the settings panels, the share chooser). No other app is installed.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Android.Content.PM
{
    [Flags]
    public enum ConfigChanges
    {
        Mcc = 0x1,
        Mnc = 0x2,
        Locale = 0x4,
        Touchscreen = 0x8,
        Keyboard = 0x10,
        KeyboardHidden = 0x20,
        Navigation = 0x40,
        Orientation = 0x80,
        ScreenLayout = 0x100,
        UiMode = 0x200,
        ScreenSize = 0x400,
        SmallestScreenSize = 0x800,
        Density = 0x1000,
        LayoutDirection = 0x2000,
        FontScale = 0x40000000,
    }

    public enum LaunchMode
    {
        Multiple = 0,
        SingleTop = 1,
        SingleTask = 2,
        SingleInstance = 3,
    }

    public enum ScreenOrientation
    {
        Unspecified = -1,
        Landscape = 0,
        Portrait = 1,
        User = 2,
        Behind = 3,
        Sensor = 4,
        Nosensor = 5,
    }

    public enum Permission
    {
        Denied = -1,
        Granted = 0,
    }

    [Flags]
    public enum PackageInfoFlags
    {
        Activities = 0x1,
        MetaData = 0x80,
        MatchDefaultOnly = 0x10000,
        MatchAll = 0x20000,
    }

    public class ResolveInfo : Java.Lang.Object
    {
        internal ResolveInfo(string packageName, string name)
        {
            PackageName = packageName;
            Name = name;
        }

        internal string PackageName { get; }

        internal string Name { get; }

        public override string ToString() => "ResolveInfo{" + PackageName + "/" + Name + "}";
    }

    public class PackageManager : Java.Lang.Object
    {
        internal static PackageManager Instance { get; } = new PackageManager();

        public sealed class ResolveInfoFlags : Java.Lang.Object
        {
            private ResolveInfoFlags(long value) => Value = value;

            public long Value { get; }

            public static ResolveInfoFlags Of(long value) => new ResolveInfoFlags(value);
        }

        /// <summary>
        /// The flags are ignored in this stub. Under MatchDefaultOnly, Android keeps only
        /// activities whose intent filters carry the default category.
        /// </summary>
        public IList<ResolveInfo> QueryIntentActivities(Intent intent, PackageInfoFlags flags) => Resolve(intent);

        public IList<ResolveInfo> QueryIntentActivities(Intent intent, ResolveInfoFlags flags) => Resolve(intent);

        private static IList<ResolveInfo> Resolve(Intent intent)
        {
            var own = ActivityManager.ResolveOwn(intent).Select(t => new ResolveInfo(StubHost.PackageName, ActivityManager.JavaName(t)));
            var system = ActivityManager.ResolveSystem(intent).Select(s => new ResolveInfo("android", s));
            var installed = ActivityManager.ResolveInstalled(intent).Select(a => new ResolveInfo(a.Package, a.ActivityClass));
            return own.Concat(system).Concat(installed).ToList();
        }
    }
}
