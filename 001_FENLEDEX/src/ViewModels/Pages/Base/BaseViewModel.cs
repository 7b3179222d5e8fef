/*
 * Common base for page view models. It holds the navigation bar state, bindable properties that
 * raise change notifications through SetProperty, and lifecycle hooks that only log unless
 * overridden. Back handling depends on NavigationState: Modal pops a modal page, Push pops the
 * navigation stack, and None does nothing. Every pop helper sets SkipUpdateNavigationBar before
 * calling the shared NavigationService; nothing in this class clears it again.
 */
using System;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Newtonsoft.Json;
using FENLEDEX.Common.NavigationService;
using FENLEDEX.Library.Log;
using FENLEDEX.Models.NavigationItem;
using FENLEDEX.Common;
using FENLEDEX.Common.Binding;

namespace FENLEDEX.ViewModels.Pages.Base
{
    public abstract class BaseViewModel : BindableBase, INavigationViewModel, ILifeCylceViewModel
    {

        /// <summary>
        /// Decides how OnBackButtonPressed and OnBack leave the page, so it must match how the page
        /// was shown.
        /// </summary>
        public NavigationState NavigationState { get; set; }

        public string TitleImageName { get; set; }

        public bool IsHideLeftBackButton { get; set; } = false;

        private BarButtonItem _leftBarButtonItem;
        public BarButtonItem LeftBarButtonItem
        {
            get => _leftBarButtonItem;
            set => SetProperty(ref _leftBarButtonItem, value);
        }

        private BarButtonItem _rightBarButtonItem;
        public BarButtonItem RightBarButtonItem
        {
            get => _rightBarButtonItem;
            set => SetProperty(ref _rightBarButtonItem, value);
        }

        private string _title;
        public string Title
        {
            get => _title;
            set => SetProperty(ref _title, value);
        }

        /// <summary>
        /// Evaluated on each read, not cached.
        /// </summary>
        public bool IsTablet => UIUtils.IsTablet();

        private bool _skipUpdateNavigationBar;
        /// <summary>
        /// Set to true before every pop in this class; nothing here resets it to false.
        /// </summary>
        public bool SkipUpdateNavigationBar
        {
            get => _skipUpdateNavigationBar;
            set => SetProperty(ref _skipUpdateNavigationBar, value);
        }

        protected BaseViewModel()
        {
            DebugLog.Verbose(this, "Called Constructor");
        }

        /// <summary>
        /// The finalizer runs only when the garbage collector reclaims the object, so this log
        /// shows when a view model is actually released.
        /// </summary>
        ~BaseViewModel()
        {
            DebugLog.Verbose(this, "Called Destructor");
        }

        public virtual void OnAppearing()
        {
            DebugLog.Verbose(this, "BaseViewModel.OnAppearing");
        }

        public virtual void OnDisappearing()
        {
            DebugLog.Verbose(this, "BaseViewModel.OnDisappearing");
        }

        public virtual void OnSleep()
        {
            DebugLog.Verbose(this, "BaseViewModel.OnSleep");
        }

        public virtual void OnResume()
        {
            DebugLog.Verbose(this, "BaseViewModel.OnResume");
        }

        public virtual void Initialize(object param)
        {
            DebugLog.Verbose(this, "BaseViewModel.Initialize");
        }

        public virtual void ReInitialize(object param)
        {
            DebugLog.Verbose(this, "BaseViewModel.ReInitialize");
        }

        /// <summary>
        /// Returns true when a pop was started and null when the state is None. The base never
        /// returns false.
        /// </summary>
        public virtual bool? OnBackButtonPressed()
        {
            DebugLog.Verbose(this, "BaseViewModel.OnBackButtonPressed");

            switch (this.NavigationState)
            {
                case NavigationState.Modal:
                    DebugLog.Info(this, "Pop Modal");
                    this.PopModalAsyncNoAwait();
                    return true;
                case NavigationState.Push:
                    DebugLog.Info(this, "Pop");
                    this.PopAsyncNoAwait();
                    return true;
                // Unknown states also return null and fall into the same branch as None.
                case NavigationState.None:
                default:
                    return null;
            }
        }

        /// <summary>
        /// Unlike OnBackButtonPressed, this passes the result parameter and the animation choice
        /// through to the pop.
        /// </summary>
        public virtual void OnBack(object param = null, bool animated = true)
        {
            DebugLog.Verbose(this, "BaseViewModel.OnBack");

            switch (this.NavigationState)
            {
                case NavigationState.Modal:
                    DebugLog.Info(this, "Pop Modal");
                    this.PopModalAsyncNoAwait(param, animated);
                    break;
                case NavigationState.Push:
                    DebugLog.Info(this, "Pop");
                    this.PopAsyncNoAwait(param, animated);
                    break;
                case NavigationState.None:
                default:
                    break;
            }
        }

        protected async Task PopModalAsync(object param = null, bool animated = true)
        {
            this.SkipUpdateNavigationBar = true;
            await NavigationService.Instance.PopModalAsync(param, animated);
        }

        protected async Task PopAsync(object param = null, bool animated = true)
        {
            this.SkipUpdateNavigationBar = true;
            await NavigationService.Instance.PopAsync(param, animated);
        }

        /// <summary>
        /// The returned task is dropped, so this returns before the pop completes.
        /// </summary>
        protected void PopModalAsyncNoAwait(object param = null, bool animated = true)
        {
            this.SkipUpdateNavigationBar = true;
            NavigationService.Instance.PopModalAsync(param, animated);
        }

        protected void PopAsyncNoAwait(object param = null, bool animated = true)
        {
            this.SkipUpdateNavigationBar = true;
            NavigationService.Instance.PopAsync(param, animated);
        }

        public virtual void OnMenu()
        {
            DebugLog.Verbose(this, "BaseViewModel.OnMenu");
        }

        public virtual void OnOrientationChange(DeviceOrientation newOrientation)
        {
            DebugLog.Verbose(this, "BaseViewModel.OnOrientationChange: " + newOrientation.ToString());
        }

        /// <summary>
        /// The base always allows rotation; subclasses override this to lock orientation.
        /// </summary>
        public virtual bool OnShouldAutorotate()
        {
            DebugLog.Verbose(this, "BaseViewModel.OnShouldAutorotate");
            return true;
        }
    }
}
