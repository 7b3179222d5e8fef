/*
 * Code-behind for a layout preview page. A bindable boolean flashes a notification view: it fades
 * in, holds, fades out, then resets itself. Size changes of the preview element are passed to the
 * view model along with the page bounds and that element's binding context.
 */
using System;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using FENLEDEX.Common.NavigationService;
using FENLEDEX.Views.Pages.Base;
using FENLEDEX.ViewModels.Pages;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using FENLEDEX.Views.Controls;
using Rg.Plugins.Popup.Services;
using Rg.Plugins.Popup.Pages;

namespace FENLEDEX.Views.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LayoutPreviewPage : BasePage, INavigationView<LayoutPreviewViewModel>
    {
        #region Define Properties and Bindable Properties

        public static readonly BindableProperty ShowNotificationViewProperty =
            BindableProperty.Create(nameof(ShowNotificationView),
                typeof(Boolean),
                typeof(LayoutPreviewPage),
                default(Boolean),
                propertyChanged: OnShowNotificationViewPropertyChanged);

        public Boolean ShowNotificationView
        {
            get { return (Boolean)GetValue(ShowNotificationViewProperty); }
            set { SetValue(ShowNotificationViewProperty, value); }
        }

        #endregion

        #region Defines Constructor

        public LayoutPreviewPage()
        {
            InitializeComponent();
            // A single-space title leaves the back button that returns to this page with no
            // visible text.
            NavigationPage.SetBackButtonTitle(this, " ");
        }

        #endregion

        #region PropertyChanged Methods.

        private static async void OnShowNotificationViewPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var page = bindable as LayoutPreviewPage;
            if (page is null)
            {
                return;
            }

            if (page.AllPageNotificationView is null)
            {
                return ;
            }

            // Only a change to true starts the animation. The reset to false further down
            // re-enters this handler and does nothing, so the next true shows the view again.
            if (newValue != oldValue && (bool)newValue)
            {
                // Starting from opacity 0 makes every flash fade in from invisible. The whole
                // sequence takes about 1.1 s: 150 ms in, an 800 ms hold, and 150 ms out.
                page.AllPageNotificationView.Opacity = 0;
                await page.AllPageNotificationView.FadeTo(1, 150);
                await Task.Delay(800);
                await page.AllPageNotificationView.FadeTo(0, 150);
                page.ShowNotificationView = false;
            }
        }

        #endregion

        private void OnPreviewSizeChanged(object sender, EventArgs e)
        {
            var previewGrid = sender as View;
            var beforeData = previewGrid.BindingContext;
            // This is the page's own Bounds, not the preview element's, while afterData holds the
            // element's new bounds.
            var beforeSize = Bounds;
            var afterData = previewGrid.Bounds;

            // The call is made only when ViewModel is a LayoutPreviewViewModel.
            if(ViewModel is LayoutPreviewViewModel vm)
            {
                vm.OnPreviewSizeChange(afterData, beforeSize, beforeData);
            }
        }
    }
}
