/*
 * Navigation page that only passes its root page to the Xamarin.Forms NavigationPage.
 */
using Xamarin.Forms;
using FENLEDEX.Common.NavigationService;

namespace FENLEDEX.Views.Pages.Base
{
	public class BaseNavigationPage : NavigationPage
	{
		public BaseNavigationPage(Page root) : base(root)
		{
		}
	}
}
