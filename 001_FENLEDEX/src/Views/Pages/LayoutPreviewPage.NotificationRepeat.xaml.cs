/*
 * Gives the layout preview page a bool switch for its notification view that data bindings can
 * both read and write.
 */
using System.IO;
using FFImageLoading.Forms;
using Rg.Plugins.Popup.Services;
using SkiaSharp;
using SkiaSharp.Views.Forms;
using FENLEDEX.ApplicationExtensions;
using FENLEDEX.Common.Entities;
using FENLEDEX.Common.ExtensionMethods;
using FENLEDEX.Common.NavigationService;
using FENLEDEX.Library.Extensions;
using FENLEDEX.Library.Extensions.Operation;
using FENLEDEX.Library.Operation;
using FENLEDEX.Library.Operation.HistoryStack;
using FENLEDEX.ViewModels.FilterSettings;
using FENLEDEX.ViewModels.Pages;
using FENLEDEX.Views.Controls;
using FENLEDEX.Views.Controls.Carousel;
using FENLEDEX.Views.Controls.PinchableImage;
using FENLEDEX.Views.Pages.Base;
using FENLEDEX.Views.Popup.PopUpPages;
using FENLEDEX.Views.Popup.PopUpPages.Operation;
using Xamarin.Essentials;
using Xamarin.Forms;
using UpdateKeyType = FENLEDEX.Library.Operation.UpdateKeyType;
using XF_Color = Xamarin.Forms.Color;
using FENLEDEX.Views.Controls.LayoutOperation;
using Color = System.Drawing.Color;
using Point = System.Drawing.Point;
using Size = Xamarin.Forms.Size;

namespace FENLEDEX.Views.Pages
{
    public partial class LayoutPreviewPage : INavigationView<LayoutPreviewViewModel>
    {
        public bool ShowNotificationView { get; set; }

        /// <summary>
        /// Registered under the ShowNotificationView name with TwoWay mode, so a value set on the
        /// page flows back to the bound source as well as being read from it; each change of the
        /// bindable value, whichever side makes it, goes to OnShowNotificationViewPropertyChanged
        /// with the old and new values.
        /// </summary>
        public static readonly BindableProperty ShowNotificationViewProperty =
            BindableProperty.Create(nameof(ShowNotificationView), typeof(bool), typeof(LayoutPreviewPage), null,
                BindingMode.TwoWay,
                propertyChanged: OnShowNotificationViewPropertyChanged);
    }
}
