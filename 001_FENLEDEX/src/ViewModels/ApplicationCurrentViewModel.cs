/*
 * Exposes one printer view model, created once by the constructor and kept for the lifetime of
 * this application-level view model.
 */
using FENLEDEX.ViewModels.ModelBase;
using FENLEDEX.ViewModels.Shared;
using Xamarin.Forms;

namespace FENLEDEX.ViewModels
{
    public class ApplicationCurrentViewModel : ApplicationViewModelBase
    {
        public PrinterViewModel PrinterViewModel { get; }
        
        public ApplicationCurrentViewModel()
        {
            PrinterViewModel = new PrinterViewModel();
        }
    }
}
