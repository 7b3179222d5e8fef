/*
 * Shows a tips popup with a "don't show again" checkbox that toggles when its label or its image
 * is tapped, swapping the image between on and off icons. The checkbox state is held only in a
 * private property. Background clicks get false from the override. Size-change handlers set image
 * heights from the laid-out sizes, shrinking the contents image when it and the text don't fit the
 * content area's height.
 */
using FENLEDEX.ViewModels.Pages;
using System;
using FENLEDEX.Common.NavigationService;
using FENLEDEX.Views.Pages.Base;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace FENLEDEX.Views.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TipsPopup : BasePopup, INavigationView<TipsViewModel>
    {
        private bool _isDontShowAgainChecked;

        /// <summary>
        /// The setter swaps the icon on every assignment, so the constructor's assignment of false
        /// is what shows the off icon at start.
        /// </summary>
        private bool IsDontShowAgainChecked
        {
            get => _isDontShowAgainChecked;
            set
            {
                _isDontShowAgainChecked = value;

                if (_isDontShowAgainChecked)
                {
                    DontShowAgainImage.Source = "ic_common_checkbox_on";
                }
                else
                {
                    DontShowAgainImage.Source = "ic_common_checkbox_off";
                }
            }
        }

        public TipsPopup()
        {
            InitializeComponent();

            // One recognizer serves both the label and the image, so tapping either one toggles
            // the same state.
            var tapGestureRecognizer = new TapGestureRecognizer();
            tapGestureRecognizer.Tapped += OnDontShowAgainTapped;
            DontShowAgainLabel.GestureRecognizers.Add(tapGestureRecognizer);
            DontShowAgainImage.GestureRecognizers.Add(tapGestureRecognizer);

            IsDontShowAgainChecked = false;
        }

        protected override bool OnBackgroundClicked()
        {
            return false;
        }

        private void OnDontShowAgainTapped(object sender, EventArgs e)
        {
            IsDontShowAgainChecked = !IsDontShowAgainChecked;
        }

        private void OnImageSizeChanged(object sender, EventArgs e)
        {
            if (sender is Image image)
            {
                // Skips layout passes where a size isn't positive yet, which happens before the
                // image is laid out.
                if (image.Width > 0 && image.Height > 0)
                {
                    image.HeightRequest = image.Width;
                }
            }
        }

        private void OnDisableTapped(object sender, EventArgs e)
        {
            // Disable touch events behind popup.
        }

        private void OnContentsAreaSizeChanged(object sender, EventArgs e)
        {
            if (sender is StackLayout content)
            {
                if (content.Width > 0 && content.Height > 0)
                {
                    // If any of the three named elements isn't found, the image height is left
                    // unchanged.
                    if (content.FindByName("ContentsImage") is Image image)
                    {
                        if (content.FindByName("TitleLabel") is Label title)
                        {
                            if (content.FindByName("ContentsLabel") is Label description)
                            {
                                var imageWidth = image.Width;

                                // For example, with content height 300, title 40, description 100
                                // and image width 200, the total is 340, which is more than 300,
                                // so the image height becomes 160.
                                if (content.Height < title.Height + description.Height + image.Width)
                                {
                                    imageWidth = content.Height - title.Height - description.Height;
                                }

                                image.HeightRequest = imageWidth;
                            }
                        }
                    }
                }
            }
        }
    }
}
