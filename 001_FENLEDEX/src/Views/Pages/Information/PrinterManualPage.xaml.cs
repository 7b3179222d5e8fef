/*
 * Xamarin.Forms page with compiled XAML, marked through INavigationView as the view paired with
 * PrinterManualViewModel.
 */
using FENLEDEX.Common.NavigationService;
using FENLEDEX.ViewModels.Pages.Information;
using FENLEDEX.Views.Pages.Base;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace FENLEDEX.Views.Pages.Information
{
  [XamlCompilation(XamlCompilationOptions.Compile)]
  public partial class PrinterManualPage : BasePage, INavigationView<PrinterManualViewModel>
  {
    public PrinterManualPage()
    {
      // Builds the controls declared in the page's XAML; named elements stay null until this call
      // returns.
      InitializeComponent();
    }
  }
}
