// Stand-in for Rg.Plugins.Popup.Pages.PopupPage (Rg.Plugins.Popup package): a ContentPage shown above the
// current page through PopupNavigation, with the members the app sets and overrides.
using System.Threading.Tasks;
using Rg.Plugins.Popup.Contracts;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;

namespace Rg.Plugins.Popup.Pages
{
    public class PopupPage : ContentPage
    {
        public static readonly BindableProperty HasSystemPaddingProperty =
            BindableProperty.Create(nameof(HasSystemPadding), typeof(bool), typeof(PopupPage), true);

        public static readonly BindableProperty AnimationProperty =
            BindableProperty.Create(nameof(Animation), typeof(IPopupAnimation), typeof(PopupPage));

        /// <summary>
        /// Whether the popup keeps clear of the system bars. Kept for the platform side; a host
        /// without system bars has nothing to pad.
        /// </summary>
        public bool HasSystemPadding
        {
            get => (bool)GetValue(HasSystemPaddingProperty);
            set => SetValue(HasSystemPaddingProperty, value);
        }

        /// <summary>
        /// Runs when the popup is pushed or popped with animation; null shows and hides it at once.
        /// </summary>
        public IPopupAnimation Animation
        {
            get => (IPopupAnimation)GetValue(AnimationProperty);
            set => SetValue(AnimationProperty, value);
        }

        /// <summary>
        /// A tap on the area around the popup (the platform side, or a host, calls this). The popup
        /// closes when OnBackgroundClicked returns true.
        /// </summary>
        public Task SendBackgroundClick()
        {
            if (OnBackgroundClicked())
            {
                return ((PopupNavigationImpl)PopupNavigation.Instance).RemovePageAsync(this, true);
            }
            return Task.CompletedTask;
        }

        /// <summary>
        /// Returns whether a tap on the background closes the popup.
        /// </summary>
        protected virtual bool OnBackgroundClicked()
        {
            return true;
        }

        /// <summary>
        /// Called once the popup has appeared and its appearing animation (if any) has ended.
        /// </summary>
        protected virtual void OnAppearingAnimationEnd()
        {
        }

        internal void SendAppearingAnimationEnd()
        {
            OnAppearingAnimationEnd();
        }
    }
}
