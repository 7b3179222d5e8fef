/*
 * Lays out a grid of items whose size follows the page width. On tablets, the constructor widens
 * the margins and changes the child grid margin once. On each size allocation, the page splits the
 * width into equal columns after subtracting column gaps and section padding. It then writes the
 * item width, the item height and the icon height into the shared styles' existing setters. Every
 * element using those styles picks up the new sizes.
 */
using System.Linq;
using FENLEDEX.ViewModels.Pages;
using FENLEDEX.Common;
using FENLEDEX.Common.NavigationService;
using FENLEDEX.Resources.Localize;
using FENLEDEX.Views.Pages.Base;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace FENLEDEX.Views.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PaperSettingPage : BasePage, INavigationView<PaperSettingViewModel> {
        public PaperSettingPage() {
            InitializeComponent();

            if (UIUtils.IsTablet()) {
                BaseGrid.Margin = new Thickness(30, 0, 23, 30);
                DescriptionLabel.Margin = new Thickness(30, 30, 30, 0);
                // This changes the setter inside ChildGridStyle, so all child grids share the
                // tablet margin, not just one element.
                var childGridMarginSetter = ChildGridStyle.Setters.ToList().Find(i => i.Property == View.MarginProperty);
                childGridMarginSetter.Value = new Thickness(0, 7, 7, 0);
            }
        }

        protected override void OnSizeAllocated(double width, double height) {
            base.OnSizeAllocated(width, height);

            // Non-positive sizes are skipped, so no sizes are computed before a real layout pass.
            if (0 < width && 0 < height) {
                int itemsPerRow = 3;
                int columnMargin = 3;
                int sectionPadding = 20;
                if (UIUtils.IsTablet()) {
                    itemsPerRow = 6;
                    columnMargin = 7;
                    sectionPadding = 60;
                }
                var headerWidthSetter = GroupHeaderStyle.Setters.ToList().Find(i => i.Property == VisualElement.WidthRequestProperty);
                headerWidthSetter.Value = width;

                double itemWidth = GetItemWidth(width, itemsPerRow, columnMargin, sectionPadding);
                // GetItemWidth returns -1 when width or column count is not positive; the width
                // setter is only changed for a positive result.
                if (0 < itemWidth) {
                    var indicatorsWidthSetter = ChildGridStyle.Setters.ToList().Find(i => i.Property == VisualElement.WidthRequestProperty);
                    indicatorsWidthSetter.Value = itemWidth;
                }

                // Items are 1.18 times as tall as wide. For a phone width of 360, the item width
                // is (360 − 3·2 − 20) / 3 ≈ 111.3, giving a height of about 131.4.
                double indicatorsHeight = (itemWidth * 1.18);
                var indicatorsHeightSetter = ChildGridStyle.Setters.ToList().Find(i => i.Property == VisualElement.HeightRequestProperty);
                indicatorsHeightSetter.Value = indicatorsHeight;

                // For the same 111.3 width, the icon height is 111.3 × 0.92 / 1.07 ≈ 95.7.
                double iconHeight = (itemWidth * 0.92) / 1.07;
                var iconHeightSetter = ItemImageStyle.Setters.ToList().Find(i => i.Property == VisualElement.HeightRequestProperty);
                iconHeightSetter.Value = iconHeight;
            }
        }

        double GetItemWidth(double width, int itemsPerRow, double columnMargin, double sectionPadding) {
            double offset = -1;
            if (0 < width && 0 < itemsPerRow) {
                // The subtracted gaps are itemsPerRow − 1, since there are only gaps between
                // columns, and the padding is subtracted once in total.
                offset = ((width - (columnMargin * (itemsPerRow - 1)) - sectionPadding) / itemsPerRow);
            }
            return offset;
        }
    }
}
