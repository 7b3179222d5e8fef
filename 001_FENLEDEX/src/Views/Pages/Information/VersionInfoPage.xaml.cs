/*
 * Version information page built from compiled XAML on BasePage, declared as the INavigationView
 * for VersionInfoViewModel.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using FENLEDEX.Common.NavigationService;

namespace FENLEDEX.Views.Pages.Information
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class VersionInfoPage : Base.BasePage, INavigationView<ViewModels.Pages.Information.VersionInfoViewModel>
	{
		public VersionInfoPage()
		{
			InitializeComponent();
		}
	}
}
