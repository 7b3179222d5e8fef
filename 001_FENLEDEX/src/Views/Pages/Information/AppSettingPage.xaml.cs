/*
 * Code-behind for a compiled XAML settings page derived from BasePage, tied by INavigationView to
 * AppSettingsViewModel.
 */
using FENLEDEX.Common.NavigationService;
using FENLEDEX.ViewModels.Pages.Information;
using FENLEDEX.Views.Pages.Base;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace FENLEDEX.Views.Pages.Information
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AppSettingPage : BasePage, INavigationView<AppSettingsViewModel>
    {
        public AppSettingPage()
        {
            // Creates the XAML-declared layout, which is compiled at build time because of the
            // XamlCompilation attribute.
            InitializeComponent();
        }
    }
}
