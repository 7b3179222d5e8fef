/*
 * Builds the trimming page's XAML layout and, on tablets, swaps in wider margins, fixed 172-unit
 * button widths and two auto-sized button columns. When its size-changed handler runs, it passes
 * the image area's current bounds to the bound view model.
 */
using System;
using FENLEDEX.Common;
using FENLEDEX.Common.NavigationService;
using FENLEDEX.ViewModels.Pages;
using CarouselView.FormsPlugin.Abstractions;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace FENLEDEX.Views.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LayoutTrimmingPage : INavigationView<LayoutTrimmingViewModel>
    {
        //========================================
        // public

        public LayoutTrimmingPage()
        {
            // Must run first, because the tablet adjustments below use the named elements it
            // creates.
            InitializeComponent();

            if (UIUtils.IsTablet())
            {
                SliderStackLayout.Margin = new Thickness(24, 24, 24, 0);
                ButtonLayoutGrid.Margin = new Thickness(24, 19.5, 24, 60);
                ResetButtonLayout.Margin = new Thickness(12, 6, 15, 6);
                OKButtonLayout.Margin = new Thickness(15, 6, 12, 6);
                // Drops any columns declared in XAML so the grid holds exactly two columns that
                // size to their content.
                ButtonLayoutGrid.ColumnDefinitions.Clear();
                ButtonLayoutGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
                ButtonLayoutGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
                rotate90button.WidthRequest = 172;
                fitButton.WidthRequest = 172;
                // A left margin of 21 spaces this button away from the one before it.
                fitButton.Margin = new Thickness(21, 0, 0, 0);
                fillButton.WidthRequest = 172;
                fillButton.Margin = new Thickness(21, 0, 0, 0);
                PassportTrimmingGuideIcon.Margin = new Thickness(0, 24, 24, 0);
            }
        }

        //========================================
        // private

        void OnImageAreaSizeChanged(object sender, EventArgs e)
        {
            // Reads the bounds of whichever element raised the event. The view model call is
            // skipped when ViewModel is not a LayoutTrimmingViewModel.
            var bounds = (sender as View).Bounds;
            (ViewModel as LayoutTrimmingViewModel)?.OnImageAreaSizeChanged(bounds);
        }
    }
}
