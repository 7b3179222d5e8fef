/*
 * Checks that the print history service saves a printed page as an image file plus a JSON file of
 * its print settings, lists the entry, and removes both files. The test notes the existing entries
 * first, so history left on disk does not affect the counts. A second test checks that tapping the
 * app settings' switch cell flips the IsSavePrintHistory preference and that a newly built
 * settings view model shows the new state.
 */
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using FENLEDEX.Library.PrintCapabilities;
using FENLEDEX.Models.CellItem;
using FENLEDEX.Models.Preference;
using FENLEDEX.Models.PrintHistory;
using FENLEDEX.Tests.Library;
using FENLEDEX.ViewModels.Pages.Information;
using SkiaSharp;
using Xunit;
using static FENLEDEX.Library.Constants.PrinterTypeConstans;

namespace FENLEDEX.Tests.AppTests
{
    [Collection("App")]
    public class PrintHistoryTests
    {
        [Fact]
        public void Printed_pages_are_kept_listed_from_disk_and_removed()
        {
            FENLEDEX.App.ApplicationCurrentDataModel.PrinterDataModel.CurrentPrinterType = PrinterType.CP1500;
            var settings = TestPhoto.Settings(PrinterType.CP1500, LayoutType.Single, PaperType.P);
            var service = PrintHistoryService.Instance;
            // Paths are recorded before adding, so the new entry can be told apart from older
            // ones.
            var before = service.EnumHistoryImages().Select(i => i.Path).ToList();

            // Must be set before AddHistoryImage, because the attributes read back from the entry
            // below are expected to match these.
            service.PrintSettingAttributes = settings.Attributes;
            using (var page = new TestPhoto("page", SKColors.Red).LoadImage())
            {
                service.AddHistoryImage(page);
            }

            // With the predicate, Assert.Single requires exactly one entry that was not there
            // before and returns it.
            var image = Assert.Single(service.EnumHistoryImages(), i => !before.Contains(i.Path));
            Assert.True(File.Exists(image.Path) && File.Exists(image.JSONPath));
            Assert.Equal(settings.Attributes[AttributeKey.PaperType], image.PrintSettingAttributes[AttributeKey.PaperType]);
            Assert.Equal(settings.Attributes[AttributeKey.LayoutType], image.PrintSettingAttributes[AttributeKey.LayoutType]);

            service.RemoveHistoryImage(image);
            // Both the image and its JSON file must be gone, and the count returns to where it
            // started.
            Assert.False(File.Exists(image.Path) || File.Exists(image.JSONPath));
            Assert.Equal(before.Count, service.EnumHistoryImages().Count());
        }

        [Fact]
        public async Task Save_print_history_switch_is_kept()
        {
            // Looks up the first switch cell again on each call, so a new view model shows what it
            // loads rather than the old instance's state.
            static CellItem Switch(AppSettingsViewModel vm) => vm.CellItems.First(c => c.Type == CellItem.CellType.SwitchCell);
            var settings = new AppSettingsViewModel();
            bool was = Switch(settings).IsOn;

            // The tap is expected to flip the switch and save it. Load uses was as the fallback,
            // so the check fails if nothing was stored and the old value is read.
            await settings.CellTapped.Execute(Switch(settings));
            Assert.Equal(!was, PreferenceUtil.Load(PreferenceKey.IsSavePrintHistory, was));
            Assert.Equal(!was, Switch(new AppSettingsViewModel()).IsOn);

            // A second tap puts the preference back, leaving it as it was before the test.
            await settings.CellTapped.Execute(Switch(settings));
            Assert.Equal(was, Switch(new AppSettingsViewModel()).IsOn);
        }
    }
}
