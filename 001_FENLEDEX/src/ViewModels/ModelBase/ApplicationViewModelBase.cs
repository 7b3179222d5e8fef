/*
 * A base view model that gives subclasses the app-wide current view model. Each access reads
 * App.ApplicationCurrentViewModel again, so subclasses always get the instance the app holds at
 * that moment.
 */
using FENLEDEX.Library.PrintCapabilities;
using FENLEDEX.Library.Constants;
using FENLEDEX.Common;
using FENLEDEX.Models.FileAccess;
using FENLEDEX.Models.Preference;
using FENLEDEX.Library.PrintSettings;
using FENLEDEX.Library.Log;
using FENLEDEX.Common.NavigationService;
using FENLEDEX.Models.Photo;
using FENLEDEX.Resources.Localize;
using FENLEDEX.iOS.Models.Photo;

namespace FENLEDEX.ViewModels.ModelBase
{
    public class ApplicationViewModelBase : ViewModels.Pages.Base.BaseViewModel
    {

        protected ApplicationCurrentViewModel ApplicationCurrentViewModel
        {
            get => App.ApplicationCurrentViewModel;
        }

        public ApplicationViewModelBase()
        {
        }
    }
}
