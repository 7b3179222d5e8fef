using System;
using FENLEDEX.Common.NavigationService;
using FENLEDEX.Models.Layout.DecorationItem;
using FENLEDEX.ViewModels.Pages;
using SkiaSharp;
using Xunit;
using StubHost = Android.StubHost;

namespace FENLEDEX.Tests.Jobs
{
    /// <summary>The app started on a tablet (800 dp wide), after its first launch with a QX10: its own process
    /// (the README's third test pass), as the screen is read once at the start.</summary>
    public sealed class QX10Tablet : IDisposable
    {
        public QX10Phone Device { get; }

        public QX10Tablet()
        {
            StubHost.ScreenWidthPixels = 1600;
            StubHost.ScreenHeightPixels = 2560;
            StubHost.Density = 2f;
            Device = new QX10Phone();
        }

        public void Dispose() => Device.Dispose();
    }

    [Collection("Phone")]
    public class TabletPreviewTests : IClassFixture<QX10Tablet>
    {
        private readonly QX10Tablet _tablet;

        public TabletPreviewTests(QX10Tablet tablet)
        {
            _tablet = tablet;
        }

        /// <summary>MainActivity gives a tablet the tablet preview page: the shared photo is laid out on it, a tap
        /// on the photo selects it and its trimming opens.</summary>
        [Fact]
        public void SharedPhotoIsLaidOutOnTheTabletPreviewAndItsPhotoIsTrimmed()
        {
            var phone = _tablet.Device.Phone;
            phone.Share(_tablet.Device.Photo(SKColors.Orange));
            var end = DateTime.UtcNow.AddSeconds(15);
            while (!phone.Screen().Contains("page LayoutPreviewPage_Tablet") && DateTime.UtcNow < end)
            {
                phone.Wait(0.2);
            }
            Assert.Contains("page LayoutPreviewPage_Tablet", phone.Screen());
            var vm = Assert.IsType<LayoutPreviewViewModel>(LayoutJobTests.OnMain(() => NavigationService.Instance.CurrentPage?.BindingContext));
            while (!LayoutJobTests.OnMain(() => vm.LayoutPreviewPageList.CurrentLayoutPreview?.PreviewSource != null) && DateTime.UtcNow < end)
            {
                phone.Wait(0.2);
            }
            Assert.True(LayoutJobTests.OnMain(() => vm.LayoutPreviewPageList.CurrentLayoutPreview.DecorationAreaWidth > 0), "the preview area has no size");

            phone.Tap("DraggableItemView");
            Assert.IsType<LayoutPhotoItem>(LayoutJobTests.OnMain(() => vm.LayoutPreviewPageList.CurrentLayoutPreview.SelectedDecorationItem));
            phone.Tap("Triming");
            Assert.IsType<LayoutTrimmingViewModel>(LayoutJobTests.OnMain(() => NavigationService.Instance.CurrentPage?.BindingContext));
        }
    }
}
