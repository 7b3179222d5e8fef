/*
 * Xamarin.Forms page whose layout is compiled from XAML, and which implements INavigationView for
 * PrinterFirmupViewModel.
 */
using System.Runtime.CompilerServices;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using FENLEDEX.Common.NavigationService;
using FENLEDEX.ViewModels.Pages;

namespace FENLEDEX.Views.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PrinterFirmupPage : Base.BasePage, INavigationView<PrinterFirmupViewModel>
    {
        public PrinterFirmupPage()
        {
            // Builds the XAML-defined controls, so named elements are only usable after this call.
            InitializeComponent();
        }
    }
}
