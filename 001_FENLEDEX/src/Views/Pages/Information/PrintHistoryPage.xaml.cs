/*
 * Code-behind for a XAML-compiled page tied to PrintHistoryViewModel through INavigationView; it
 * only builds its view.
 */
using FENLEDEX.Common.NavigationService;
using FENLEDEX.Resources.Localize;
using FENLEDEX.ViewModels.Pages.Information;
using FENLEDEX.Views.Pages.Base;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace FENLEDEX.Views.Pages.Information {
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PrintHistoryPage : BasePage, INavigationView<PrintHistoryViewModel> {
        public PrintHistoryPage() {
            // Creates the controls declared in the page's XAML markup.
            InitializeComponent();
        }
    }
}
