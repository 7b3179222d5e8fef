/*
 * Code-behind for a compiled XAML menu page derived from BasePage, tied by INavigationView to
 * InformationMenuViewModel.
 */
using FENLEDEX.Common.NavigationService;
using FENLEDEX.ViewModels.Pages.Information;
using FENLEDEX.Views.Pages.Base;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace FENLEDEX.Views.Pages.Information
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class InfomationMenuPage : BasePage, INavigationView<InformationMenuViewModel>
    {
        public InfomationMenuPage()
        {
            // Loads the XAML-declared controls; code touching named elements must run after this.
            InitializeComponent();
        }
    }
}
