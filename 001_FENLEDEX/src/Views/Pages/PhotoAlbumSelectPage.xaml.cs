/*
 * Defines a page whose layout comes from compiled XAML and that INavigationView ties to
 * PhotoAlbumSelectViewModel.
 */
using FENLEDEX.Common.NavigationService;
using FENLEDEX.Resources.Localize;
using FENLEDEX.ViewModels.Pages;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace FENLEDEX.Views.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PhotoAlbumSelectPage : Base.BasePage, INavigationView<PhotoAlbumSelectViewModel>
    {
        public PhotoAlbumSelectPage()
        {
            // Builds the controls declared in the XAML, which exist only after this call.
            InitializeComponent();
        }
    }
}
