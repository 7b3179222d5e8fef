/*
 * Code-behind for a compiled XAML page derived from BasePage, tied by INavigationView to
 * AppInfoViewModel.
 */
using FENLEDEX.Common.NavigationService;
using FENLEDEX.ViewModels.Pages.Information;
using FENLEDEX.Views.Pages.Base;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace FENLEDEX.Views.Pages.Information
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AppInfoPage : BasePage, INavigationView<AppInfoViewModel>
    {
        public AppInfoPage()
        {
            // Builds the controls declared in the XAML; named elements are null before this call.
            InitializeComponent();
        }
    }
}
