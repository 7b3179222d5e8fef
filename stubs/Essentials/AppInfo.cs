// Stand-in for Xamarin.Essentials.AppInfo: the app's version, settable by the host. The defaults come from
// the version of the program that runs the app (its entry assembly).
using System;
using System.Reflection;

namespace Xamarin.Essentials
{
    public static class AppInfo
    {
        private static readonly Version _entryVersion =
            (Assembly.GetEntryAssembly() ?? typeof(AppInfo).Assembly).GetName().Version ?? new Version(1, 0);

        /// <summary>The version name, e.g. "1.2.3" (on Android the manifest's versionName).</summary>
        public static string VersionString { get; set; } =
            $"{_entryVersion.Major}.{_entryVersion.Minor}.{Math.Max(_entryVersion.Build, 0)}";

        /// <summary>The build number (on Android the manifest's versionCode).</summary>
        public static string BuildString { get; set; } = Math.Max(_entryVersion.Revision, 0).ToString();
    }
}
