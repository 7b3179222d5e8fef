/*
 * Turns a bound list into a grid of templated home buttons. Whenever LayoutCategoryItemsSource
 * changes, the grid is rebuilt with one button per item, filling rows left to right: one column on
 * phones and two on tablets. While the scroll view is being dragged, each item is sent
 * TouchUpOutside and has touch turned off, and touch is turned back on when dragging ends. A mask
 * view covers the grid during each rebuild and is hidden about 300 ms later.
 */
using System;
using System.Collections;
using System.Threading.Tasks;
using FENLEDEX.Common;
using FENLEDEX.Common.NavigationService;
using FENLEDEX.Models.Layout;
using FENLEDEX.Models.Layout.LayoutSettingItem;
using FENLEDEX.Resources.Localize;
using FENLEDEX.ViewModels.Pages;
using FENLEDEX.Views.Pages.Base;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace FENLEDEX.Views.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class HomePage : BasePage, INavigationView<HomeViewModel>
    {
        private static int GridColomn_Phone = 1;
        private static int GridColomn_Pad = 2;
        /// <summary>
        /// The property-changed callback runs InitLayoutGridChildren on every new value, including
        /// null, which leaves the grid empty.
        /// </summary>
        public static readonly BindableProperty LayoutCategoryItemsSourceProperty = BindableProperty.Create(nameof(LayoutCategoryItemsSource), typeof(IList), typeof(HomePage), null, BindingMode.OneWay, null, (b, o, n) => (b as HomePage)?.InitLayoutGridChildren());
        public IList LayoutCategoryItemsSource
        {
            get => (IList)GetValue(LayoutCategoryItemsSourceProperty);
            set => SetValue(LayoutCategoryItemsSourceProperty, value);
        }

        /// <summary>
        /// Defaults to the phone layout; the constructor replaces it with the tablet value when
        /// running on a tablet.
        /// </summary>
        private int _gridColomn = GridColomn_Phone;
        public HomePage()
        {
            InitializeComponent();
            NavigationPage.SetBackButtonTitle(this, " ");
            if (UIUtils.IsTablet())
            {
                _gridColomn = GridColomn_Pad;
            }
            else
            {
                _gridColomn = GridColomn_Phone;
            }

            HomeScrollView.DraggingStarted += (sender, args) =>
            {
                // Iterates the bound source directly; a drag before any items are set does nothing.
                if (LayoutCategoryItemsSource == null) return;
                foreach (var c in LayoutCategoryItemsSource)
                {
                    (c as LayoutCategoryItem).TouchUpOutside.Execute();
                    (c as LayoutCategoryItem).TouchEnabled = false;
                }
            };

            // Runs the same TouchUpOutside step as drag start, then lets items respond to touch
            // again.
            HomeScrollView.WillEndDragging += (sender, args) =>
            {
                if (LayoutCategoryItemsSource == null) return;
                foreach (var c in LayoutCategoryItemsSource)
                {
                    (c as LayoutCategoryItem).TouchUpOutside.Execute();
                    (c as LayoutCategoryItem).TouchEnabled = true;
                }
            };
        }
        void InitLayoutGridChildren()
        {
            try
            {
                MaskView.IsVisible = true;
                layoutGrid.Children.Clear();
                layoutGrid.RowDefinitions.Clear();
                layoutGrid.ColumnDefinitions.Clear();
                if (LayoutCategoryItemsSource != null)
                {
                    int rowIdx = 0;
                    int lowColomn = 0;
                    // Children.Clear also removed TmpBaseView, so it is added back before the
                    // buttons.
                    layoutGrid.Children.Add(TmpBaseView);
                    foreach (var layoutInfo in LayoutCategoryItemsSource)
                    {
                        var item = (Grid)(Resources["homeButtonGridTemplate"] as DataTemplate).CreateContent();
                        (item as BindableObject).BindingContext = layoutInfo;
                        // A new Auto-height row starts only at column 0. With two columns, five
                        // items go to (0,0), (1,0), (0,1), (1,1) and (0,2), giving three rows.
                        if (lowColomn == 0)
                        {
                            layoutGrid.RowDefinitions.Add(new RowDefinition() { Height = GridLength.Auto });
                        }
                        layoutGrid.Children.Add(item, lowColomn, rowIdx);
                        lowColomn += 1;
                        // Once the column index reaches the column count, placement wraps to
                        // column 0 of the next row.
                        if (_gridColomn <= lowColomn)
                        {
                            lowColomn = 0;
                            rowIdx += 1;
                        }
                    }
                }
            }
            finally
            {
                // This runs in finally, so the mask is hidden even when building throws. The delay
                // runs off the UI thread, and the change to IsVisible is sent back to the main
                // thread.
                Task.Run(async () =>
                {
                    await Task.Delay(300);
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        MaskView.IsVisible = false;
                    });
                });
            }
        }
    }
}
