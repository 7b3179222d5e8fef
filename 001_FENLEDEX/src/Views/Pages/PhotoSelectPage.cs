/*
 * Xamarin.Forms page for photo selection, tagged as the navigation view for PhotoSelectViewModel,
 * whose layout comes from XAML compiled at build time.
 */
using FENLEDEX.Resources.Automation;
using FENLEDEX.Common.NavigationService;
using FENLEDEX.Resources.Localize;
using FENLEDEX.ViewModels.Pages;
using FENLEDEX.Views.Behavior;
using FENLEDEX.Views.Controls;
using FENLEDEX.Views.Controls.GridView;
using FENLEDEX.Views.Effects;
using FENLEDEX.Views.Pages.Base;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Rectangle = Xamarin.Forms.Rectangle;
using FontAttributes = Xamarin.Forms.FontAttributes;

namespace FENLEDEX.Views.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PhotoSelectPage: BasePage, INavigationView<PhotoSelectViewModel>, INavigationView
    {
			#region Constructors
			public PhotoSelectPage ()
			{
                // Builds the XAML-defined element tree and assigns named elements, so any code
                // touching those elements must run after this call.
                InitializeComponent();
            }
            #endregion
		}
}
