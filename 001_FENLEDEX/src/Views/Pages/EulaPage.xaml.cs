/*
 * Code-behind for a XAML page that compiles its markup at build time and implements
 * INavigationView with EulaViewModel.
 */
using FENLEDEX.Common.NavigationService;
using FENLEDEX.ViewModels.Pages;
using Xamarin.Forms.Xaml;

namespace FENLEDEX.Views.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]

    public partial class EulaPage : Base.BasePage,INavigationView<EulaViewModel>
    {
        public EulaPage()
        {
            // Builds the page's elements from its XAML; named elements are null until this runs.
            InitializeComponent();
        }
    }
}
