/*
 * Static wrapper over the platform IAppInfo service from DependencyService and the
 * Xamarin.Essentials device info. The service is looked up again on each call, and when none is
 * registered each method does nothing or returns a fallback: device ID "0" or task ID 0.
 */
using System;
using FENLEDEX.Library.Preference;
using Xamarin.Forms;

namespace FENLEDEX.Models.AppInfo
{
    public static class AppInfo
    {
        /// <summary>
        /// readonly fixes only the array reference; any caller can still write its 32 bytes.
        /// </summary>
        public static readonly byte[] ParamData = new byte[32];

        public static string DeviceID
        {
            get
            {
                // Returns "0" both when no service is registered and when GetDeviceID returns
                // null.
                string deviceID = DependencyService.Get<FENLEDEX.Library.AppInfo.IAppInfo>()
                                                   ?.GetDeviceID()
                                                   ?? "0";
                return deviceID;
            }
        }

        public static string ModelName => Xamarin.Essentials.DeviceInfo.Model;
        public static string Manufacturer => Xamarin.Essentials.DeviceInfo.Manufacturer;
        public static string OSVersion => Xamarin.Essentials.DeviceInfo.VersionString;

        public static bool NewerThenLastLaunchVersion()
        {
            bool newerThan = false;
            string defaultValue = "0.1";
            // A missing preference or service gives null, which becomes "0.1", so with nothing
            // stored any app version above 0.1 counts as newer.
            var lastLaunchVersionStr = DependencyService.Get<IPreference>()?.GetString("RecentLaunchVersion", null, null);
            // Version compares part by part: a stored "1.2.0" against app "1.3" finds minor 3 > 2,
            // so the method returns true, and equal versions return false. A string that isn't a
            // dotted number makes the Version constructor throw.
            var lastLaunchVersion = new Version(lastLaunchVersionStr ?? defaultValue);
            var appVersion = new Version(Xamarin.Essentials.AppInfo.VersionString ?? defaultValue);

            if (appVersion.CompareTo(lastLaunchVersion) > 0)
            {
                newerThan = true;
            }
            return newerThan;
        }

        public static void SetKeepScreen(bool isKeep)
        {
            DependencyService.Get<FENLEDEX.Library.AppInfo.IAppInfo>()
                             ?.SetKeepScreen(isKeep);
        }

        public static long BeginBackgroundTask(Action OnExpiration = null)
        {
            FENLEDEX.Library.AppInfo.IAppInfo appInfo = DependencyService.Get<FENLEDEX.Library.AppInfo.IAppInfo>();
            // Stays 0 when no IAppInfo is registered; pass the returned ID to EndBackgroundTask.
            long taskId = 0L;
            if (appInfo != null)
            {
                taskId = appInfo.BeginBackgroundTask(OnExpiration);
            }
            return taskId;
        }

        public static void EndBackgroundTask(long taskId)
        {
            DependencyService.Get<FENLEDEX.Library.AppInfo.IAppInfo>()
                             ?.EndBackgroundTask(taskId);
        }

        public static void AddKeyboardChangeObserver(Action<float> delegateAction)
        {
            DependencyService.Get<FENLEDEX.Library.AppInfo.IAppInfo>()
                             ?.AddKeyboardChangeObserver(delegateAction);
        }

        public static void RemoveKeyboardChangeObserver()
        {
            DependencyService.Get<FENLEDEX.Library.AppInfo.IAppInfo>()
                             ?.RemoveKeyboardChangeObserver();
        }

        public static void HideKeyboard()
        {
            DependencyService.Get<FENLEDEX.Library.AppInfo.IAppInfo>()
                             ?.HideKeyboard();
        }
    }
}
