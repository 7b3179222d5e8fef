using Android.App;

using FENLEDEX.Library.Common;

[assembly: Xamarin.Forms.Dependency(typeof(FENLEDEX.Android.Common.ContextService.ContextService))]

namespace FENLEDEX.Android.Common.ContextService
{
    public class ContextService : IContextService
    {
        /// <summary>
        /// Casts the application context to FENLEDEXApplication; Current can be null when no activity is
        /// current.
        /// </summary>
        public object Current => ((FENLEDEXApplication)Application.Context).CurrentActivity;
        /// <summary>
        /// Does nothing when Current is not an Activity.
        /// </summary>
        public void FinishApp() => (Current as Activity)?.Finish();
    }
}
