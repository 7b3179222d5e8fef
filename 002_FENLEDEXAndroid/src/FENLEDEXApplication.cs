/*
 * Registers itself for activity lifecycle callbacks in OnCreate and keeps the most recent activity
 * to be created, started or resumed in CurrentActivity.
 */
using System;
using Android.App;
using Android.OS;
using Android.Runtime;

namespace FENLEDEX.Android
{
    /// <summary>
    /// アプリケーションクラス: 表示中のActivityを CurrentActivity として保持する
    /// </summary>
    [Application]
    public class FENLEDEXApplication : Application, Application.IActivityLifecycleCallbacks
    {
        /// <summary>
        /// The activity last created, started or resumed; null once it is destroyed.
        /// </summary>
        public Activity CurrentActivity { get; private set; }

        /// <summary>
        /// Xamarin.Android calls this constructor with a handle to the Java peer when it creates
        /// the managed wrapper.
        /// </summary>
        public FENLEDEXApplication(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public override void OnCreate()
        {
            base.OnCreate();
            RegisterActivityLifecycleCallbacks(this);
        }

        public void OnActivityCreated(Activity activity, Bundle savedInstanceState) => CurrentActivity = activity;

        public void OnActivityStarted(Activity activity) => CurrentActivity = activity;

        public void OnActivityResumed(Activity activity) => CurrentActivity = activity;

        /// <summary>
        /// Pausing or stopping leaves CurrentActivity set, so it can name an activity that is no
        /// longer in the foreground.
        /// </summary>
        public void OnActivityPaused(Activity activity)
        {
        }

        public void OnActivityStopped(Activity activity)
        {
        }

        public void OnActivitySaveInstanceState(Activity activity, Bundle outState)
        {
        }

        public void OnActivityDestroyed(Activity activity)
        {
            // Clears only when the destroyed activity is the current one; destroying another
            // activity keeps the newer reference.
            if (CurrentActivity == activity)
            {
                CurrentActivity = null;
            }
        }
    }
}
