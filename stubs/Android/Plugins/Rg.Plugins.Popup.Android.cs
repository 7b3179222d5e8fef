// Stand-in for the Android part of Rg.Plugins.Popup: its start-up call, Back on a shown popup (the page
// may keep it, otherwise it closes) and the popup page renderer base class.
using System;
using System.Linq;
using Android.Content;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

namespace Rg.Plugins.Popup
{
    public static class Popup
    {
        public static bool IsInitialized { get; private set; }

        public static Context Context { get; private set; }

        public static void Init(Context context)
        {
            Context = context;
            IsInitialized = true;
        }

        /// <summary>Back while a popup is shown goes to the top popup; true when a popup took it.</summary>
        public static bool SendBackPressed(Action backPressedHandler = null)
        {
            var top = PopupNavigation.Instance.PopupStack.LastOrDefault();
            if (top != null)
            {
                if (!top.SendBackButtonPressed())
                {
                    Device.BeginInvokeOnMainThread(async () => await PopupNavigation.Instance.PopAsync());
                }
                return true;
            }
            backPressedHandler?.Invoke();
            return false;
        }
    }
}

namespace Rg.Plugins.Popup.Droid.Renderers
{
    public class PopupPageRenderer : PageRenderer
    {
        public PopupPageRenderer(Context context) : base(context)
        {
        }
    }
}
