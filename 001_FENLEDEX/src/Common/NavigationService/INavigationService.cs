/*
 * Declares the navigation contract. Pages are pushed, popped and replaced by naming a view-model
 * type T that implements INavigationViewModel, and each call carries an optional untyped param.
 * Alerts, progress dialogs and INavigationDialog dialogs are shown through the same service.
 */
using System;
using System.Reflection;
using System.Threading.Tasks;
using Xamarin.Forms;
using FENLEDEX.Common.Binding;

namespace FENLEDEX.Common.NavigationService
{
    /// <summary>
    /// Dialogs opened with DisplayDialogAsync&lt;T&gt; must implement this, because that method
    /// constrains T to it; both members take untyped objects.
    /// </summary>
    public interface INavigationDialog
    {
        void SetDialogArgs(object args);
        void Initialize(object param);
    }

    // Interface
    public interface INavigationService
    {
        Page CurrentPage 
        {
            get;
        }
        bool IsDisplayingAlert 
        {
            get;
        }
        bool IsDisplayingPopup 
        {
            get;
        }

        bool IsDisplayingTipsPopup
        {
            get;
        }

        bool IsDisplayingModalPage 
        {
            get;
        }
        bool BarButtonVisible 
        {
            get;
            set;
        }

        void RegisterViewModels(Assembly assembly);
        /// <summary>
        /// Pairs a view-model type with a view type; the generic navigation methods themselves take
        /// only the view-model type.
        /// </summary>
        void Register(Type viewModelType, Type viewType);

        Task PushAsync<T>(object param = null,
                            bool animated = true)
            where T : class, INavigationViewModel;

        Task PushModalAsync<T>(object param = null,
                                bool animated = true)
            where T : class, INavigationViewModel;

        Task PopAsync(object param = null,
            bool animated = true);

        Task PopToModalRootAsync(object param = null,
            bool animated = true);

        Task PopModalAsync(object param = null,
            bool animated = true);

        Task ReplaceRoot<T>(object param = null)
            where T : class, INavigationViewModel;

        Task PushAsyncAndRemoveUntilRoot<T>(object param = null)
            where T : class, INavigationViewModel;

        Task PopUntilAsync<T>(object param = null) 
            where T : class, INavigationViewModel;

        /// <summary>
        /// The one-button overload returns a plain Task, while the two-button overload returns
        /// Task&lt;bool&gt;.
        /// </summary>
        Task DisplayAlertAsync(string message, string button);

        Task<bool> DisplayAlertAsync(string message, string accepButton, string cancelButton);

        Task ShowProgressDialog(Views.CustomDialog.ProgressDialog.ProgressDialogType progressDialogType, string message, Action cancelDelegate, bool animated = false);
        Task ShowProgressDialog(string message = null, Action cancelDelegate = null, bool animated = false);

        Task DissmissProgressDialog(bool animated = false);

        /// <summary>
        /// Unlike the page methods, T here is not constrained to class, and the result comes back
        /// as an untyped object.
        /// </summary>
        Task<object> DisplayDialogAsync<T>(object param = null, bool animated = true)
            where T : INavigationDialog;
    }
}
