/*
 * Base page for popup dialogs. The caller passes a DialogArgs through SetDialogArgs, and the
 * dialog later reports its outcome with SetResult, which completes the task in that DialogArgs.
 * IsAppeared becomes true in OnAppearing and false in OnDisappearing.
 */
using Rg.Plugins.Popup.Pages;
using System;
using Xamarin.Forms;

namespace FENLEDEX.Views.CustomDialog.Base
{
    public abstract class BaseDialog : PopupPage, FENLEDEX.Common.NavigationService.INavigationDialog
    {
        public static readonly BindableProperty IsAppearedProperty =
            BindableProperty.Create(
                nameof(IsAppeared),
                typeof(bool),
                typeof(BaseDialog),
                false,
                defaultBindingMode: BindingMode.TwoWay,
                propertyChanged: (bindableObject, oldValue, newValue) =>
                {
                    ((BaseDialog)bindableObject).IsAppeared = (bool)newValue;
                });

        protected DialogArgs Args { get; set; }

        public bool IsAppeared
        {
            get => (bool)GetValue(IsAppearedProperty);
            set => SetValue(IsAppearedProperty, value);
        }

        public void SetDialogArgs(object args)
        {
            if (args == null)
            {
                // Rejects null, so Args is only ever set to a real DialogArgs.
                throw new ArgumentNullException(nameof(BaseDialog));
            }
            // Any object that is not a DialogArgs or a subclass of it is rejected.
            if (!(args is DialogArgs))
            {
                throw new ArgumentException($"{nameof(args)} is Not {nameof(DialogArgs)}");
            }
            this.Args = (DialogArgs)args;
        }

        public virtual void Initialize(object param)
        {
            FENLEDEX.Library.Log.DebugLog.Verbose(this, $"{nameof(BaseDialog)}.{nameof(Initialize)}");
        }
        protected override bool OnBackgroundClicked()
        {
            // Disable background tap	
            return false;
        }

        /// <summary>
        /// SetDialogArgs must have run first, because with Args still null this call throws.
        /// </summary>
        protected void SetResult(BaseDialogResult result)
        {
            Args.SetResult(result);
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Set after the base call, so bindings see true once the page has appeared.
            IsAppeared = true;
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            IsAppeared = false;
        }
    }
}
