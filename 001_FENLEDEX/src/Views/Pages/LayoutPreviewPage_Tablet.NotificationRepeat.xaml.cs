/*
 * Exposes a two-way bindable boolean on the tablet layout preview page, kept in the page's
 * bindable property store and passed on each change to OnShowNotificationViewPropertyChanged.
 */
using Newtonsoft.Json;
using SkiaSharp;
using SkiaSharp.Views.Forms;
using FENLEDEX.Common.NavigationService;
using FENLEDEX.Common.Routes;
using FENLEDEX.Extensions;
using FENLEDEX.Utilities;
using FENLEDEX.ViewModels.Pages;
using FENLEDEX.Views.Pages.Base;
using System.IO;
using System.IO.MemoryMappedFiles;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace FENLEDEX.Views.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LayoutPreviewPage_Tablet
        : BasePage, INavigationView<LayoutPreviewViewModel>
    {
        #region BindingProperty
        public bool ShowNotificationView
        {
            get { return (bool)GetValue(ShowNotificationViewProperty); }
            // SetValue raises the change callback only when the new value differs from the stored
            // one.
            set { SetValue(ShowNotificationViewProperty, value); }
        }
        /// <summary>
        /// No default value is given, so the property starts as false; TwoWay also writes page-side
        /// changes back to the bound source.
        /// </summary>
        public static readonly BindableProperty ShowNotificationViewProperty =
            BindableProperty.Create(
                propertyName: nameof(ShowNotificationView),
                returnType: typeof(bool),
                declaringType: typeof(LayoutPreviewPage_Tablet),
                defaultBindingMode: BindingMode.TwoWay,
                propertyChanged: OnShowNotificationViewPropertyChanged);
        #endregion
    }
}
