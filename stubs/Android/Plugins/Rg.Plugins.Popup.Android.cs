// Stand-in for the Android part of Rg.Plugins.Popup: its start-up call, Back on a shown popup (the page
// may keep it, otherwise it closes), the popup platform (a popup's renderer goes over the activity's
// window, the page laid out to the screen; a removal ends on the window's next message) and the popup page renderer base class.
using System;
using System.Linq;
using System.Threading.Tasks;
using Android;
using Android.App;
using Android.Content;
using Android.Views;
using Rg.Plugins.Popup.Contracts;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: Dependency(typeof(Rg.Plugins.Popup.Droid.Impl.PopupPlatformDroid))]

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

namespace Rg.Plugins.Popup.Droid.Impl
{
    internal sealed class PopupPlatformDroid : IPopupPlatform
    {
        public Task AddAsync(PopupPage page)
        {
            var decorView = (ViewGroup)((Activity)(Popup.Context ?? Forms.Context)).Window.DecorView;
            decorView.AddView(Platform.CreateRendererWithContext(page, decorView.Context).View);
            var d = (double)StubHost.Density;
            page.Layout(new Rectangle(0, 0, StubHost.ScreenWidthPixels / d, StubHost.ScreenHeightPixels / d));
            return Task.CompletedTask;
        }

        public Task RemoveAsync(PopupPage page)
        {
            var renderer = Platform.GetRenderer(page);
            if (renderer != null)
            {
                var parent = renderer.View.Parent as ViewGroup;
                parent?.RemoveView(renderer.View);
                renderer.Dispose();
                if (parent != null)
                {
                    // the platform finishes the removal on the window's next message (the caller's await yields)
                    var removed = new TaskCompletionSource<bool>();
                    parent.Post(() => removed.SetResult(true));
                    return removed.Task;
                }
            }
            return Task.CompletedTask;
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
