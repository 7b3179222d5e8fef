/*
 * Walkthrough page that turns the iOS navigation bar back on when it disappears and fits its
 * content image into the space left beside its label. The size-change handler looks up the named
 * image and label inside the resized layout and sets the image's requested height from the current
 * sizes.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using FENLEDEX.Common.NavigationService;
using FENLEDEX.Resources.Automation;
using FENLEDEX.Resources.Localize;
using FENLEDEX.ViewModels.Pages;
using FENLEDEX.Views.Converter;
using FENLEDEX.Views.Pages.Base;

namespace FENLEDEX.Views.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class WalkThroughPage : BasePage, INavigationView<WalkThroughViewModel>
    {
        public WalkThroughPage()
        {
            InitializeComponent();
        }

        protected override void OnDisappearing()
        {
            // The navigation bar is set only on iOS; other platforms are left as they are.
            if (Device.RuntimePlatform == Device.iOS)
            {
                NavigationPage.SetHasNavigationBar(this, true);
            }
            
            base.OnDisappearing();
        }

        void OnContentsAreaSizeChanged(object sender, EventArgs e)
        {
            var contentsArea = sender as StackLayout;
            // Sizes of zero or less are skipped, so no height is computed from an area with no
            // usable size.
            if (contentsArea == null || (contentsArea.Width <= 0 || contentsArea.Height <= 0))
            {
                return;
            }

            var contentsImage = contentsArea.FindByName<Image>("ContentsImage");
            var contentsLabel = contentsArea.FindByName<Label>("ContentsLabel");
            if (contentsImage == null || contentsLabel == null)
            {
                return;
            }

            // The image is first made square; for example, an area 500 high, a label 100 high and
            // an image 450 wide give 550 > 500, so the height becomes 400.
            var heightRequest = contentsImage.Width;

            if (contentsArea.Height < contentsLabel.Height + contentsImage.Width)
            {
                heightRequest = contentsArea.Height - contentsLabel.Height;
            }

            contentsImage.HeightRequest = heightRequest;
        }
    }
}
