/*
 * Page that, each time it receives a positive size, rewrites the width request held in the
 * TitleLabelStyle style so that width follows the page width.
 */
using System.Linq;
using FENLEDEX.Resources.Localize;
using FENLEDEX.Common.NavigationService;
using FENLEDEX.ViewModels.Pages;
using FENLEDEX.Views.Controls;
using FENLEDEX.Views.Pages.Base;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace FENLEDEX.Views.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PhotoLocationSelectPage : BasePage, INavigationView<PhotoLocationSelectViewModel>
    {
        public PhotoLocationSelectPage()
        {
            this.InitializeComponent();
        }

        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);

            // Sizes of zero or below are skipped, so the width request is only set from a real
            // layout size.
            if (0 < width && 0 < height)
            {
                // The style's WidthRequest setter value becomes the width minus 88, so a 400-wide
                // page gives 400 - 50 - 38 = 312.
                TitleLabelStyle.Setters.ToList().Find(i => i.Property == WidthRequestProperty).Value = width - 50 - 38;
            }
        }
    }
}
