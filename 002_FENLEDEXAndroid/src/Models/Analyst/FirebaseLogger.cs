/*
 * Implements IFirebaseLogger for Android on top of Firebase Analytics and registers it as a
 * Xamarin.Forms dependency. The constructor captures the FirebaseAnalytics instance from the
 * application's current activity. The collection switch, event logging and user-property calls all
 * forward to that instance through null-conditional calls. IsAnalystAvailable stands apart: it
 * checks only the device locale's country code against AnalystLogger.AnalystNosupport.
 */
using System;
using System.Collections.Generic;
using FENLEDEX.Android.Common;
using Firebase.Analytics;
using FENLEDEX.Models.Analyst;

[assembly: Xamarin.Forms.Dependency(typeof(FENLEDEX.Android.Models.Analyst.FirebaseLogger))]

namespace FENLEDEX.Android.Models.Analyst
{
    /// <summary>
    /// The class for logging analysis by Firebase Analytics.
    /// </summary>
    public class FirebaseLogger : IFirebaseLogger
    {
        /// <summary>
        /// Set only by the constructor and never replaced afterwards.
        /// </summary>
        private FirebaseAnalytics _analytics = null;

        public FirebaseLogger() : base()
        {
            // Analytics is only set up when an activity is current at construction; otherwise the
            // other members do nothing.
            global::Android.App.Activity activity = (global::Android.App.Application.Context as FENLEDEXApplication)?.CurrentActivity;
            if (activity != null)
            {
                _analytics = FirebaseAnalytics.GetInstance(activity);
            }
        }

        public bool IsAnalystAvailable()
        {
            // The early returns yield false, so a missing locale or an empty country code counts
            // as unavailable. Otherwise the result is true unless the country is in
            // AnalystNosupport; for example, a listed country returns false.
            bool isNotAvailable = false;
            Java.Util.Locale locale = Java.Util.Locale.Default;
            if (locale == null)
            {
                return isNotAvailable;
            }
            string country = locale.Country;
            if (string.IsNullOrEmpty(country))
            {
                return isNotAvailable;
            }
            isNotAvailable = AnalystLogger.AnalystNosupport.Contains(country);
            return !isNotAvailable;
        }

        public void SetCollectionEnabled(bool isEnable)
        {
            _analytics?.SetAnalyticsCollectionEnabled(isEnable);
        }

        public void LogEvent(string name, Dictionary<string, object> parameter)
        {
            global::Android.OS.Bundle bundle = new global::Android.OS.Bundle();
            // Only values whose runtime type is exactly string or int go into the bundle, so long,
            // double or bool values are dropped without notice. A null value makes GetType throw,
            // so every value must be non-null.
            foreach (var p in parameter)
            {
                Type type = p.Value.GetType();
                if (type == typeof(string))
                {
                    bundle.PutString(p.Key, (string)p.Value);
                }
                else if (type == typeof(int))
                {
                    bundle.PutInt(p.Key, (int)p.Value);
                }
            }

            _analytics?.LogEvent(name, bundle);
        }

        public void SetUserPropertyString(string name, string value)
        {
            _analytics?.SetUserProperty(name, value);
        }
    }
}
