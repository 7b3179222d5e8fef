/*
 * Tablet page for the layout preview. Setting the bindable ShowNotificationView flag to true
 * briefly fades a notification view in and out. Size changes of a preview view are passed to the
 * LayoutPreviewViewModel together with this page's bounds. The flag resets itself after the
 * animation, so setting it to true again plays the flash again.
 */
using FENLEDEX.Common.NavigationService;

using FENLEDEX.ViewModels.Pages;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace FENLEDEX.Views.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LayoutPreviewPage_Tablet : Base.BasePage, INavigationView<LayoutPreviewViewModel>
    {
        public static readonly BindableProperty ShowNotificationViewProperty =
        BindableProperty.Create(nameof(ShowNotificationView), typeof(bool), typeof(LayoutPreviewPage_Tablet), default(bool), propertyChanged: OnShowNotificationViewPropertyChanged);
        public bool ShowNotificationView
        {
            get => (bool)GetValue(ShowNotificationViewProperty);
            set => SetValue(ShowNotificationViewProperty, value);
        }

        

        public LayoutPreviewPage_Tablet()
        {
            InitializeComponent();
            NavigationPage.SetBackButtonTitle(this, " ");
        }
        private static async void OnShowNotificationViewPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            if (!(bindable is LayoutPreviewPage_Tablet view))
            {
                return;
            }
            if (view.AllPageNotificationView == null)
            {
                return;
            }
            // Only a change to true animates. Resetting the flag to false at the end re-enters
            // this handler, which then does nothing. The whole sequence takes about 1.1 seconds:
            // 150 ms in, 800 ms shown, 150 ms out.
            if (newValue != oldValue && (bool)newValue)
            {
                view.AllPageNotificationView.Opacity = 0;
                await view.AllPageNotificationView.FadeTo(1, 150);
                await Task.Delay(800);
                await view.AllPageNotificationView.FadeTo(0, 150);
                view.ShowNotificationView = false;
            }
        }

        /// <summary>
        /// The sender's BindingContext is passed on as the image. If ViewModel is not a
        /// LayoutPreviewViewModel, the update is silently skipped.
        /// </summary>
        private void OnPreviewSizeChanged(object sender, EventArgs e)
        {
            var pageView = sender as View;
            var image = pageView.BindingContext;
            var viewBounds = Bounds;
            var pageSize = pageView.Bounds;

            (ViewModel as LayoutPreviewViewModel)?.OnPreviewSizeChange(pageSize, viewBounds, image);
        }
    }
}
