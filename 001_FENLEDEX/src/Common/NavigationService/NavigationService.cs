/*
 * Navigates between pages by view model type. View types are mapped to view model types once. Each
 * push then creates the view model, initializes it with a parameter, builds its registered view
 * and puts it on the Xamarin.Forms stack, while alerts, dialogs and progress indicators go through
 * the main page or Rg.Plugins.Popup. On Android, modal screens are pushed onto the ordinary stack
 * and recorded in _virtualModalStack as groups whose first page is the modal root, so the pop
 * methods know which pages belong to the open modal. Popups opened through PushModalAsync are
 * recorded in the same list on every platform. PopAsync, PopToModalRootAsync and PopModalAsync end
 * by calling ReInitialize with the caller's parameter on the view model of the page that becomes
 * visible.
 */
using FENLEDEX.Views.CustomDialog.Base;
using FENLEDEX.Views.Pages;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using FENLEDEX.Views.CustomDialog;
using FENLEDEX.Views.Pages.Base;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace FENLEDEX.Common.NavigationService
{
    public class NavigationService : INavigationService
    {
        #region Singleton

        /// <summary>
        /// Created on first read of Instance; the constructor is private, so Instance is the only
        /// place the class creates itself.
        /// </summary>
        private static INavigationService _instance;
        public static INavigationService Instance => _instance ?? (_instance = new NavigationService());

        #endregion

        #region Captured Pages Helpers

        /// <summary>
        /// With a modal shown, returns the last modal, unwrapped to the top of its own stack when
        /// it is a NavigationPage (the form non-Android modals take); otherwise the top of the main
        /// page's stack. MainPage is the fallback when either lookup yields null. Most pushes and
        /// pops below act on CurrentPage.Navigation, so they work inside an open modal's own stack.
        /// </summary>
        public Page CurrentPage
        {
            get
            {
                if (FormsNavigation?.ModalStack is var modals && modals != null && modals.Any())
                {
                    var modalPage = modals.Last();
                    if (modalPage is NavigationPage modalNavigationPage)
                    {
                        modalPage = modalNavigationPage.Navigation.NavigationStack?.Last();
                    }

                    return modalPage ?? Application.Current.MainPage;
                }

                return FormsNavigation?.NavigationStack?.Last() ?? Application.Current.MainPage;
            }
        }

        /// <summary>
        /// Checks if the app is currently displaying an alert
        /// </summary>
        public bool IsDisplayingAlert { get; private set; }

        /// <summary>
        /// Checks if the app is currently displaying a dialog, etc.
        /// </summary>
        public bool IsDisplayingPopup
        {
            get
            {
                // Counts every popup on the Rg stack, including progress dialogs and
                // DisplayDialogAsync dialogs that _virtualModalStack does not record.
                if (PopupNavigation.Instance.PopupStack.Any())
                    return true;
                return false;
            }
        }

        /// <summary>
        /// True only when the topmost popup is a TipsPopup; a TipsPopup covered by another popup
        /// gives false.
        /// </summary>
        public bool IsDisplayingTipsPopup
        {
            get
            {
                var popupStack = PopupNavigation.Instance.PopupStack;
                if (popupStack.Any() && popupStack.Last() is TipsPopup)
                    return true;
                return false;
            }
        }

        /// <summary>
        /// Checks if the app is currently displaying a modal page
        /// </summary>
        public bool IsDisplayingModalPage
        {
            get
            {
                // On Android, modals opened by PushModalAsync go onto the ordinary stack, so they
                // do not make this true; only real Forms modals count.
                if (FormsNavigation?.ModalStack is var modals && modals != null && modals.Any())
                {
                    return true;
                }

                return false;
            }
        }

        /// <summary>
        /// Gets the top page of the current modal navigation page, or of the main navigation stack
        /// </summary>
        public Page PopForwardPage
        {
            get
            {
                // Unlike CurrentPage there is no MainPage fallback: null is returned when nothing
                // is found, including when the last modal is not a NavigationPage.
                Page previousPage = null;

                if (FormsNavigation?.ModalStack is var modals && modals != null && modals.Any())
                {
                    var modalPage = modals.Last();
                    if (modalPage is NavigationPage modalNavigationPage)
                    {
                        if (modalNavigationPage.Navigation.NavigationStack is var stack && stack != null && stack.Any())
                        {
                            previousPage = stack.Last();
                        }
                    }
                }
                else
                {
                    if (FormsNavigation?.NavigationStack is var stack && stack != null && stack.Any())
                    {
                        previousPage = stack.Last();
                    }
                }

                return previousPage;
            }
        }

        /// <summary>
        /// Gets the top page of the last modal page, or of the main navigation stack when no modal page is shown
        /// </summary>
        public Page PopModalForwardPage
        {
            get
            {
                var pages = FormsNavigation?.NavigationStack;

                // Reads the last modal's own Navigation rather than unwrapping a NavigationPage;
                // when no modal remains it falls back to the top of the main stack.
                if (FormsNavigation?.ModalStack is var modals && modals != null && modals.Any())
                {
                    return modals.Last().Navigation.NavigationStack?.Last();
                }

                return pages?.Last();
            }
        }

        #endregion

        #region INavigationService implementation

        /// <summary>
        /// Scans for concrete types implementing INavigationView and maps each one's
        /// INavigationView&lt;TViewModel&gt; type argument to the view type, e.g. a view
        /// implementing INavigationView&lt;FooViewModel&gt; becomes the view for FooViewModel.
        /// Register keeps the first mapping, so a second view for the same view model is ignored.
        /// </summary>
        public void RegisterViewModels(Assembly assembly)
        {
            var views = assembly.DefinedTypes.Where(dt =>
                !dt.IsAbstract &&
                dt.ImplementedInterfaces.Any(ii => ii == typeof(INavigationView)));

            foreach (var view in views)
            {
                var vi = view.ImplementedInterfaces.FirstOrDefault(ii =>
                    ii.IsConstructedGenericType &&
                    ii.GetGenericTypeDefinition() == typeof(INavigationView<>));

                Register(vi.GenericTypeArguments[0], view.AsType());
            }
        }

        /// <summary>
        /// T needs a public parameterless constructor for Activator.CreateInstance; the view model
        /// gets param through Initialize before its view exists, then the private overload builds
        /// and pushes the view.
        /// </summary>
        public async Task PushAsync<T>(
            object param = null,
            bool animated = true)
            where T : class, INavigationViewModel
        {
            var viewModel = Activator.CreateInstance<T>();
            InitializeParam(viewModel, param);
            await PushAsync(viewModel, animated);
        }

        /// <summary>
        /// Same creation and initialization as PushAsync&lt;T&gt;; the private PushModalAsync then
        /// chooses between a popup, an Android virtual modal and a real modal NavigationPage.
        /// </summary>
        public async Task PushModalAsync<T>(
            object param = null,
            bool animated = true)
            where T : class, INavigationViewModel
        {
            var viewModel = Activator.CreateInstance<T>();
            InitializeParam(viewModel, param);
            await PushModalAsync(viewModel, animated);
        }

        public async Task PopAsync(
            object param = null,
            bool animated = true)
        {
            // The Android branch keeps the last virtual group in step with the real stack.
            // Example: group [M, A, B] with B on top: B leaves the group, giving [M, A], and is
            // popped. When the top page is the group root M, nothing is popped, so PopAsync never
            // closes a virtual modal; PopModalAsync does that.
            if (Device.RuntimePlatform.Equals(Device.Android))
            {
                bool isPopAsync = true;
                List<Page> pages = null;

                if (_virtualModalStack.Count > 0)
                {
                    pages = _virtualModalStack.Last();
                }

                if (pages != null && pages.Any())
                {
                    var modalRootPage = pages.First();
                    if (modalRootPage != null && modalRootPage.Equals(CurrentPage))
                    {
                        isPopAsync = false;
                    }
                    else
                    {
                        pages.Remove(CurrentPage);
                    }
                }
                else
                {
                    isPopAsync = true;
                }

                // An empty group is dropped from the virtual stack.
                if (pages != null && pages.Count == 0)
                {
                    _virtualModalStack.Remove(pages);
                }

                if (isPopAsync)
                {
                    await CurrentPage?.Navigation?.PopAsync(animated);
                }
            }
            else
            {
                await CurrentPage?.Navigation?.PopAsync(animated);
            }

            // After poping to the last page, Tell the current view model to reinitialize with the pass param
            (PopForwardPage as BasePage)?.ViewModel?.ReInitialize(param);
        }

 
        public async Task PopToModalRootAsync(
            object param = null,
            bool animated = true)
        {

            var pages = CurrentPage?.Navigation?.NavigationStack;
            // On Android the real stack also holds pages beneath the virtual modal, so a copy is
            // cut to start at the nearest page, searching from the top, whose view model is in the
            // Modal state.
            if (Device.RuntimePlatform.Equals(Device.Android))
            {
                var navigationStack = new List<Page>(CurrentPage?.Navigation?.NavigationStack);
                var startIndex = (navigationStack.Count - 1);
                for (; startIndex >= 0; startIndex--)
                {
                    if ((navigationStack[startIndex] as BasePage).ViewModel?.NavigationState == NavigationState.Modal)
                    {
                        break;
                    }
                }

                // Removes the entries below the modal root. Example: [R, X, M, A, B] with M at
                // index 2: i = 2 removes index 1 and i = 1 removes index 0, giving [M, A, B].
                for (int i = startIndex; i > 0; i--)
                {
                    navigationStack.RemoveAt(i - 1);
                }

                pages = navigationStack;
            }

            // Removes the page just below the top, moving down, until three pages remain; the
            // later PopAsync then drops the top. Example: [M, A, B, C] removes B at index 2, and
            // the Android group drops the same index; then C is popped, leaving [M, A]. On Android
            // the last group must match pages index for index, starting at the modal root.
            int pageCount = pages.Count;
            int removePageIndex = pageCount - 2;
            while (pageCount > 2)
            {
                var page = pages[removePageIndex];
                CurrentPage?.Navigation?.RemovePage(page);
                if (Device.RuntimePlatform.Equals(Device.Android))
                {
                    _virtualModalStack.Last().RemoveAt(removePageIndex);
                }

                pageCount--;
                removePageIndex--;
            }

            if (Device.RuntimePlatform.Equals(Device.Android))
            {
                // Drops the top page from the group before the real pop removes it from the stack.
                _virtualModalStack.Last().RemoveAt(pageCount - 1);
            }

            await CurrentPage?.Navigation?.PopAsync(animated);

            // After poping to the last page, Tell the current view model to reinitialize with the pass param
            (PopForwardPage as BasePage)?.ViewModel?.ReInitialize(param);
        }

        public async Task PopModalAsync(
            object param = null,
            bool animated = true)
        {
            // IsPopupCurrentPage looks at the root of the last virtual group, so a popup counts as
            // current only if it was opened through PushModalAsync.
            if (!IsPopupCurrentPage()) // non popup page
            {
                // Android: every page of the last group except the visible one is removed from
                // beneath it, then the group is dropped and the visible page popped, closing the
                // whole virtual modal in one animation. Example: group [M, A, B] with B on top: M
                // and A are removed and B is popped. With no group recorded, nothing is popped.
                if (Device.RuntimePlatform.Equals(Device.Android))
                {
                    List<Page> pages = null;
                    if (_virtualModalStack.Count > 0)
                    {
                        pages = _virtualModalStack.Last();
                    }

                    if (pages != null)
                    {
                        foreach (var page in pages)
                        {
                            if (page != CurrentPage)
                            {
                                CurrentPage?.Navigation?.RemovePage(page);
                            }
                        }

                        _virtualModalStack.Remove(pages);
                        await CurrentPage?.Navigation?.PopAsync(animated);
                    }
                }
                else
                {
                    // Other platforms hold the modal as one NavigationPage on the modal stack, so
                    // a single PopModalAsync closes it along with everything pushed inside it.
                    await CurrentPage?.Navigation?.PopModalAsync(animated);
                }
            }
            else // popup page
            {
                // The popup's group is dropped and the top Rg popup popped; with no group
                // recorded, nothing is popped.
                List<Page> pages = null;
                if (_virtualModalStack.Count > 0)
                {
                    pages = _virtualModalStack.Last();
                }

                if (pages != null)
                {
                    _virtualModalStack.Remove(pages);
                    await PopupNavigation.Instance.PopAsync(animated);
                }
            }

            // After poping to the last page, Tell the current view model to reinitialize with the pass param
            (PopModalForwardPage as BasePage)?.ViewModel?.ReInitialize(param);
        }

        public async Task ReplaceRoot<T>(
            object param = null)
            where T : class, INavigationViewModel
        {
            var viewModel = Activator.CreateInstance<T>();
            InitializeParam(viewModel, param);
            // The view comes from the type map, so T must be registered.
            var view = InstantiateView(viewModel) as Page;

            // Android: the old pages are captured before the new view is pushed, then removed from
            // beneath it, leaving the view alone on the stack. The virtual stack is reset to one
            // group rooted at the view, so later PushAsync calls are tracked in it. Other
            // platforms replace MainPage with a new NavigationPage built around the view.
            if (Device.RuntimePlatform.Equals(Device.Android))
            {
                List<Page> removePages =
                    CurrentPage?.Navigation?.NavigationStack == null
                        ? new List<Page>()
                        : new List<Page>(CurrentPage?.Navigation?.NavigationStack);

                List<Page> newPages = new List<Page>() {view};
                _virtualModalStack.Clear();
                _virtualModalStack.Add(newPages);
                await CurrentPage?.Navigation?.PushAsync(view);
                foreach (var page in removePages)
                {
                    CurrentPage.Navigation.RemovePage(page);
                }
            }
            else
            {
                Application.Current.MainPage = new NavigationPage(view);
            }
        }

        public async Task PushAsyncAndRemoveUntilRoot<T>(
            object param = null)
            where T : class, INavigationViewModel
        {
            var viewModel = Activator.CreateInstance<T>();
            InitializeParam(viewModel, param);
            var view = InstantiateView(viewModel) as Page;
            viewModel.NavigationState = NavigationState.Push;
            // Android: the captured list skips the first page, so after the push and removals the
            // stack is [root, view]; the virtual stack is emptied, so the view belongs to no
            // group.
            if (Device.RuntimePlatform.Equals(Device.Android))
            {
                List<Page> removePages =
                    CurrentPage?.Navigation?.NavigationStack == null
                        ? new List<Page>()
                        : new List<Page>(CurrentPage?.Navigation?.NavigationStack.Skip(1));

                _virtualModalStack.Clear();
                await CurrentPage?.Navigation?.PushAsync(view, true);

                foreach (var page in removePages)
                {
                    CurrentPage?.Navigation?.RemovePage(page);
                }
            }
            else
            {
                await CurrentPage?.Navigation?.PushAsync(view, true);

                // Example: [R, A, B] becomes [R, A, B, V] after the push; count is 4 - 2 = 2, and
                // removing index 1 twice gives [R, V]. When CurrentPage or its Navigation is null,
                // count is 0.
                int count = CurrentPage?.Navigation?.NavigationStack.Count - 2 ?? 0;
                for (int i = 0; i < count; i++)
                {
                    CurrentPage?.Navigation?.RemovePage(CurrentPage?.Navigation?.NavigationStack[1]);
                }
            }
        }

        /// <summary>
        /// Finds the lowest page below the top whose view implements INavigationView&lt;T&gt;,
        /// removes every page between it and the top, then pops the top, so that page becomes
        /// visible. Example: [M, A, P, B, C] with P the view for T: B is removed and C popped. With
        /// no such page below the top, nothing changes.
        /// </summary>
        public async Task PopUntilAsync<T>(
            object param = null)
            where T : class, INavigationViewModel
        {

            // Android with a virtual modal open searches only the last group, so pages beneath the
            // modal are out of reach, and drops the same pages from the group so it still matches
            // the stack. Without any group, the general branch runs.
            if (Device.RuntimePlatform.Equals(Device.Android) && _virtualModalStack.Count > 0)
            {
                var removePages = new List<Page>();
                var lastStackPages = _virtualModalStack.Last();
                var isFromVM = false;
                for (var i = 0; i < lastStackPages.Count - 1; i++)
                {
                    if (isFromVM)
                    {
                        removePages.Add(lastStackPages[i]);
                    }

                    if (!isFromVM && lastStackPages[i] is INavigationView<T>)
                    {
                        isFromVM = true;
                    }
                }

                if (isFromVM)
                {
                    foreach (var page in removePages)
                    {
                        _virtualModalStack[_virtualModalStack.Count - 1].Remove(page);
                        CurrentPage?.Navigation?.RemovePage(page);
                    }

                    // The group's top entry goes before the real pop removes that page.
                    lastStackPages.RemoveAt(lastStackPages.Count - 1);
                    await CurrentPage?.Navigation?.PopAsync(true);
                }
            }
            else
            {
                if (CurrentPage?.Navigation?.NavigationStack is var count && count != null)
                {
                    var removePages = new List<Page>();
                    var isFromVM = false;
                    for (var i = 0; i < CurrentPage?.Navigation?.NavigationStack.Count - 1; i++)
                    {
                        if (isFromVM)
                        {
                            removePages.Add(CurrentPage?.Navigation?.NavigationStack[i]);
                        }

                        if (!isFromVM && CurrentPage?.Navigation?.NavigationStack[i] is INavigationView<T>)
                        {
                            isFromVM = true;
                        }
                    }

                    if (isFromVM)
                    {
                        foreach (var page in removePages)
                        {
                            CurrentPage?.Navigation?.RemovePage(page);
                        }

                        await CurrentPage?.Navigation?.PopAsync(true);
                    }
                }
            }
        }

        /// <summary>
        /// An alert with one button
        /// </summary>
        public async Task DisplayAlertAsync(
            string message,
            string button)
        {
            // Shown on MainPage with a null title; finally clears IsDisplayingAlert even when the
            // alert throws.
            var mainPage = Application.Current.MainPage;
            try
            {
                IsDisplayingAlert = true;
                await mainPage.DisplayAlert(null, message, button);
            }
            finally
            {
                IsDisplayingAlert = false;
            }
        }

        /// <summary>
        /// An alert with two buttons
        /// </summary>
        public async Task<bool> DisplayAlertAsync(
            string message,
            string accepButton,
            string cancelButton)
        {
            var mainPage = Application.Current.MainPage;
            bool isOk = false;
            try
            {
                IsDisplayingAlert = true;
                // True when the accept button is tapped, false for cancel.
                isOk = await mainPage.DisplayAlert(null, message, accepButton, cancelButton);
            }
            finally
            {
                IsDisplayingAlert = false;
            }
            
            return isOk;
        }

        public async Task<object> DisplayDialogAsync<T>(object param = null, bool animated = true)
            where T : INavigationDialog
        {
            // The dialog is linked to a new DialogArgs before Initialize. The method then waits on
            // result.Result.Task, so it returns only once the dialog completes that task, and the
            // service pops the top popup itself. These dialogs are not added to
            // _virtualModalStack.
            var popup = Activator.CreateInstance<T>();
            var result = new DialogArgs();
            popup.SetDialogArgs(result);

            popup.Initialize(param);

            await PopupNavigation.Instance.PushAsync((object) popup as PopupPage, animated);
            var popupResult = await result.Result.Task;
            // Animated whatever value animated had.
            await PopupNavigation.Instance.PopAsync(true);

            return popupResult;
        }

        public async Task ShowProgressDialog(
            ProgressDialog.ProgressDialogType progressDialogType,
            string message,
            Action cancelDelegate,
            bool animated = false)
        {
            // At most one progress dialog: if any popup already is a ProgressDialog, the call
            // returns and the new message and cancel action are not shown.
            foreach (var popup in PopupNavigation.Instance.PopupStack)
            {
                if (popup is ProgressDialog)
                {
                    return;
                }
            }

            var progressDialog = new ProgressDialog(progressDialogType, message, cancelDelegate);
            await PopupNavigation.Instance.PushAsync(progressDialog, animated);
        }

        public async Task ShowProgressDialog(
            string message = null,
            Action cancelDelegate = null,
            bool animated = false)
        {
            ProgressDialog.ProgressDialogType dialogType;
            // The cancel delegate takes precedence: message "Saving" with a delegate gives
            // MessageAndCancel, the message alone gives Message, and a null or empty message
            // without a delegate gives Normal.
            if (cancelDelegate != null)
            {
                dialogType = ProgressDialog.ProgressDialogType.MessageAndCancel;
            }
            else if (!string.IsNullOrEmpty(message))
            {
                dialogType = ProgressDialog.ProgressDialogType.Message;
            }
            else
            {
                dialogType = ProgressDialog.ProgressDialogType.Normal;
            }

            await ShowProgressDialog(dialogType, message, cancelDelegate, animated);
        }

        public async Task DissmissProgressDialog(bool animated = false)
        {
            var popupsStacks = PopupNavigation.Instance.PopupStack;
            // Pops only when the progress dialog is the top popup; if another popup covers it,
            // nothing is dismissed.
            if (popupsStacks.Any() && popupsStacks.Last() is ProgressDialog)
            {
                await PopupNavigation.Instance.PopAsync(animated);
            }
        }

        #endregion

        #region Virtual Navigation Stack

        /// <summary>
        /// View model type to view type; filled by Register, read by InstantiateView and
        /// IsPopupPage.
        /// </summary>
        private readonly Dictionary<Type, Type> _viewModelViewDictionary = new Dictionary<Type, Type>();
        /// <summary>
        /// Each inner list is one open virtual modal: its root first, then the pages pushed above
        /// it in order; the last list is the active one. Android modals and any popup opened
        /// through PushModalAsync add a list.
        /// </summary>
        private readonly List<List<Page>> _virtualModalStack = new List<List<Page>>();

        public void Register(Type viewModelType, Type viewType)
        {
            // Registering an existing view model type again is ignored, so the first mapping
            // stays.
            if (_viewModelViewDictionary.ContainsKey(viewModelType))
            {
                return;
            }

            _viewModelViewDictionary.Add(viewModelType, viewType);
        }

        #endregion

        private NavigationService()
        {
        }

        private INavigationView<T> InstantiateView<T>(T viewModel)
            where T : class, INavigationViewModel
        {
            // Looks up the view model's runtime type, not T; that type must be registered, or the
            // dictionary indexer throws KeyNotFoundException. The view is built with its
            // parameterless constructor, and the view model is assigned afterwards.
            var viewModelType = viewModel.GetType();
            var view = (INavigationView<T>) Activator.CreateInstance(_viewModelViewDictionary[viewModelType]);
            view.ViewModel = viewModel;

            return view;
        }

        private bool IsPopupPage<T>(T viewModel)
            where T : class, INavigationViewModel
        {
            bool popupPage = false;
            var viewModelType = viewModel.GetType();

            // Only a view whose direct base type is BasePopup counts; a view deriving from a
            // subclass of BasePopup does not, unlike the IsSubclassOf check in IsPopupCurrentPage.
            if (_viewModelViewDictionary[viewModelType].BaseType == typeof(BasePopup))
            {
                popupPage = true;
            }

            return popupPage;
        }

        private bool IsPopupCurrentPage()
        {
            bool popupPage = false;
            Page currentPage = null;
            // The root page of the last group decides; with no groups the answer is false.
            if (_virtualModalStack.Any())
            {
                currentPage = _virtualModalStack.Last().First();
            }

            if (currentPage != null && currentPage.GetType().IsSubclassOf(typeof(BasePopup)))
            {
                popupPage = true;
            }

            return popupPage;
        }

        private void InitializeParam<T>(T viewModel, object param)
            where T : class, INavigationViewModel
        {
            viewModel.Initialize(param);
        }

        /// <summary>
        /// All stack inspection starts from MainPage.Navigation; when ReplaceRoot swaps MainPage,
        /// this follows the new page.
        /// </summary>
        private INavigation FormsNavigation => Application.Current.MainPage.Navigation;

        public bool BarButtonVisible
        {
            // When the top page is not a BasePage, reading gives true and setting has no effect.
            get => (CurrentPage as BasePage)?.BarButtonItemVisible ?? true;
            set
            {
                if (CurrentPage is BasePage basePage)
                {
                    basePage.BarButtonItemVisible = value;
                }
            }
        }

        private async Task PushAsync<T>(
            T viewModel,
            bool animated)
            where T : class, INavigationViewModel
        {
            var view = InstantiateView(viewModel);
            viewModel.NavigationState = NavigationState.Push;
            // On Android the page joins the active group only while a virtual modal is open;
            // pushes outside any modal are not tracked.
            if (Device.RuntimePlatform.Equals(Device.Android))
            {
                if (_virtualModalStack.Count > 0)
                {
                    _virtualModalStack.Last()?.Add((Page)view);
                }
            }
            await CurrentPage?.Navigation?.PushAsync((Page)view, animated);
        }

        private async Task PushModalAsync<T>(
            T viewModel,
            bool animated)
            where T : class, INavigationViewModel
        {
            // Popup views go through Rg; other views become Android virtual modals or real modals
            // elsewhere.
            if (!IsPopupPage(viewModel))
            {
                var view = InstantiateView(viewModel) as Page;
                viewModel.NavigationState = NavigationState.Modal;
                if (Device.RuntimePlatform.Equals(Device.Android))
                {
                    // Android opens a new group rooted at the view and pushes it onto the ordinary
                    // stack, so PopModalAsync can later remove the group's pages together.
                    List<Page> pages = new List<Page>() {view};
                    _virtualModalStack.Add(pages);
                    await CurrentPage?.Navigation?.PushAsync(view, animated);
                }
                else
                {
                    // Wrapped in a NavigationPage so later pushes, which go through CurrentPage,
                    // land inside the modal's own stack.
                    var navigationPage = new NavigationPage(view);
                    await CurrentPage?.Navigation?.PushModalAsync(navigationPage, animated);
                }
            }
            else
            {
                // Popups go through Rg on every platform and get their own group so
                // IsPopupCurrentPage and PopModalAsync recognize them.
                var view = InstantiateView(viewModel) as PopupPage;
                viewModel.NavigationState = NavigationState.Modal;
                List<Page> pages = new List<Page>() {view};
                _virtualModalStack.Add(pages);
                await PopupNavigation.Instance.PushAsync(view, animated);
            }
        }
    }
}
