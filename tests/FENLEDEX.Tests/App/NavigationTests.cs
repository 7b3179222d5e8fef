/*
 * Checks the navigation service against the pages the app registered and against a round trip that
 * passes a result back down the stack. The first test reads the service's private
 * view-model-to-view table and checks that each listed view model maps to a view that implements
 * INavigationView for that same view model and constructs as a Page or a PopupPage. The second
 * test registers a local view model and page pair, pushes it and one more page, then pops with a
 * value. It expects the page below to show the same view model instance, which received that value
 * through ReInitialize. Both tests run their UI work inside AppFixture.OnMain.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Threading.Tasks;
using FENLEDEX.Common.NavigationService;
using FENLEDEX.ViewModels.Pages;
using FENLEDEX.ViewModels.Pages.Base;
using FENLEDEX.ViewModels.Pages.Information;
using FENLEDEX.Views.Pages.Base;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;
using Xunit;

namespace FENLEDEX.Tests.AppTests
{
    /// <summary>
    /// xUnit runs classes of the same collection one after another, so these tests never overlap
    /// with the other "App" tests that share the NavigationService singleton and app state.
    /// </summary>
    [Collection("App")]
    public class NavigationTests
    {
        /// <summary>Every view model the app pushes, shows modally or makes the root.</summary>
        private static readonly Type[] Destinations =
        {
            typeof(HomeViewModel), typeof(WalkThroughViewModel), typeof(EulaViewModel), typeof(QuickStartGuideViewModel),
            typeof(PrinterTypeSelectViewModel), typeof(PrinterFirmupViewModel), typeof(PrintProgressViewModel),
            typeof(PhotoLocationSelectViewModel), typeof(PrinterManualViewModel), typeof(TipsViewModel),
            typeof(PaperSettingViewModel), typeof(LayoutTrimmingViewModel), typeof(LayoutPhotoAdjustViewModel),
            typeof(PhotoSelectViewModel), typeof(LayoutPreviewViewModel), typeof(VersionInfoViewModel),
            typeof(QRCodeReaderViewModel), typeof(PrintHistoryViewModel), typeof(PhotoAlbumSelectViewModel),
            typeof(InformationMenuViewModel), typeof(AppSettingsViewModel), typeof(AppInfoViewModel),
        };

        /// <summary>MainActivity registered the pages at start (RegisterViewModels); the service has no public lookup, so its table is read.</summary>
        [Fact]
        public async Task Every_destination_resolves_to_its_page()
        {
            // The field is found by name. If it is renamed, GetField returns null and the call
            // throws before any assertion runs.
            var registered = (Dictionary<Type, Type>)typeof(NavigationService)
                .GetField("_viewModelViewDictionary", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(NavigationService.Instance);
            await AppFixture.OnMain(() =>
            {
                foreach (var viewModelType in Destinations)
                {
                    Assert.True(registered.TryGetValue(viewModelType, out var viewType), viewModelType.Name);
                    // This ties the view to exactly this view model type, so a view registered
                    // under the wrong view model fails here even though it still constructs.
                    Assert.Contains(typeof(INavigationView<>).MakeGenericType(viewModelType), viewType.GetInterfaces());
                    // Constructing each view runs its constructor and page setup, so a page that
                    // throws while it is being built fails the test.
                    var view = Activator.CreateInstance(viewType);
                    Assert.True(view is Page || view is PopupPage, viewType.Name);
                }
                return Task.CompletedTask;
            });
        }

        /// <summary>
        /// Stores whatever ReInitialize receives, which makes the value passed to PopAsync visible
        /// to the test.
        /// </summary>
        public sealed class ResultViewModel : BaseViewModel
        {
            public object Result { get; private set; }

            public override void ReInitialize(object param) => Result = param;
        }

        /// <summary>
        /// Has no content of its own. The INavigationView&lt;ResultViewModel&gt; marker pairs it
        /// with ResultViewModel, the same pairing the first test checks for the app's pages.
        /// </summary>
        public sealed class ResultPage : BasePage, INavigationView<ResultViewModel>
        {
        }

        [Fact]
        public async Task Popping_hands_the_result_to_the_page_below()
        {
            var service = NavigationService.Instance;
            service.Register(typeof(ResultViewModel), typeof(ResultPage));
            await AppFixture.OnMain(async () =>
            {
                // The stack depth is taken first, so the last check proves both pushes were undone
                // whatever pages earlier tests left behind.
                int depth = service.CurrentPage.Navigation.NavigationStack.Count;
                await service.PushAsync<ResultViewModel>(animated: false);
                // The view model is kept before the next push, so Assert.Same below shows that the
                // popped-to page still holds this instance and not a new one.
                var below = (ResultViewModel)((BasePage)service.CurrentPage).ViewModel;
                await service.PushAsync<VersionInfoViewModel>(animated: false);
                Assert.IsType<VersionInfoViewModel>(((BasePage)service.CurrentPage).ViewModel);

                // Pops the VersionInfo page with "picked". The test expects that value to arrive
                // in ResultViewModel.ReInitialize.
                await service.PopAsync("picked", false);
                Assert.Same(below, ((BasePage)service.CurrentPage).ViewModel);
                Assert.Equal("picked", below.Result);

                // A null result removes ResultPage as well, bringing the stack back to the
                // recorded depth.
                await service.PopAsync(null, false);
                Assert.Equal(depth, service.CurrentPage.Navigation.NavigationStack.Count);
            });
        }
    }
}
