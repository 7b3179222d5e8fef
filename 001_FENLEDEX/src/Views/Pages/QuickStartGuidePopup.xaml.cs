/*
 * A Xamarin.Forms quick-start popup whose size-changed handlers keep its picture square, or shrink
 * the picture's height so that it and the label fit inside the contents layout. It also overrides
 * the base popup's background-click handler to return false.
 */
using FENLEDEX.Common.NavigationService;
using FENLEDEX.ViewModels.Pages;
using FENLEDEX.Views.Pages.Base;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace FENLEDEX.Views.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class QuickStartGuidePopup : BasePopup, INavigationView<QuickStartGuideViewModel>
    {
        public QuickStartGuidePopup()
        {
            InitializeComponent();
        }

        protected override bool OnBackgroundClicked()
        {
            return false;
        }

        private void OnImageSizeChanged(object sender, EventArgs e)
        {
            Image image = sender as Image;
            if (image == null)
            {
                return;
            }

            // Width and Height stay at -1 until the first layout pass, so sizing waits until there
            // is a real size.
            if( image.Width <= 0 || image.Height <= 0)
            {
                return;
            }

            // Matching the height to the width keeps the image square.
            image.HeightRequest = image.Width;
        }

        private void OnDisableTapped(object sender, EventArgs e)
        {
        }

        private void OnContentsAreaSizeChanged(object sender, EventArgs e)
        {
            StackLayout stackLayout = sender as StackLayout;
            if( stackLayout == null)
            {
                return;
            }

            if( stackLayout.Width <= 0 || stackLayout.Height <= 0)
            {
                return;
            }

            // These lookups resolve the XAML x:Name entries in the page's namescope; if either is
            // missing, nothing is resized.
            Image image = stackLayout.FindByName("ContentsImage") as Image;
            Label label = stackLayout.FindByName("ContentsLabel") as Label;
            if( image == null || label == null)
            {
                return;
            }                

            // Example: a layout 300 high with a label 60 high and an image 280 wide needs 340, so
            // the image height becomes 300 - 60 = 240.
            double imageHeight = image.Width;
            if(stackLayout.Height < label.Height + image.Width )
            {
                imageHeight = stackLayout.Height - label.Height;
            }
            image.HeightRequest = imageHeight;
        }
    }
}
