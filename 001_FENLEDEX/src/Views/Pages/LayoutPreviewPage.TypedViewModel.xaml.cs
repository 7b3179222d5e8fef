/*
 * Gives the partial layout preview page a view model property typed as LayoutPreviewViewModel,
 * which the generic navigation view interface declared here works with.
 */
using FENLEDEX.Common.NavigationService;
using FENLEDEX.Models.Layout;
using FENLEDEX.Models.Layout.Decoration;
using FENLEDEX.Models.Layout.DecorationItem;
using FENLEDEX.Models.Layout.DecorationItem.Base;
using FENLEDEX.Resources.Automation;
using FENLEDEX.Resources.Localize;
using FENLEDEX.ViewModels.Pages;
using FENLEDEX.Views.Controls;
using FENLEDEX.Views.Controls.Decoration;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace FENLEDEX.Views.Pages
{
    public partial class LayoutPreviewPage : INavigationView<LayoutPreviewViewModel>
    {
        /// <summary>
        /// Hides the base property with a typed one. The as-cast returns null instead of throwing
        /// when the base view model is unset or is another type.
        /// </summary>
        public new LayoutPreviewViewModel ViewModel => base.ViewModel as LayoutPreviewViewModel;
    }
}
