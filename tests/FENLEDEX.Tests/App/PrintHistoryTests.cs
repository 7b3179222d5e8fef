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
        private readonly AppFixture _app;

        public PrintHistoryTests(AppFixture app) => _app = app;

        [Fact]
        public void Printed_pages_are_kept_listed_from_disk_and_removed()
        {
            FENLEDEX.App.ApplicationCurrentDataModel.PrinterDataModel.CurrentPrinterType = PrinterType.CP1500;
            var settings = TestPhoto.Settings(PrinterType.CP1500, LayoutType.Single, PaperType.P);
            var service = PrintHistoryService.Instance;
            Assert.Empty(service.EnumHistoryImages());

            service.PrintSettingAttributes = settings.Attributes;
            using (var page = new TestPhoto("page", SKColors.Red).LoadImage())
            {
                service.AddHistoryImage(page);
            }

            var image = Assert.Single(service.EnumHistoryImages());
            Assert.StartsWith(_app.DataRoot, image.Path);
            Assert.True(File.Exists(image.Path) && File.Exists(image.JSONPath));
            Assert.Equal(settings.Attributes[AttributeKey.PaperType], image.PrintSettingAttributes[AttributeKey.PaperType]);
            Assert.Equal(settings.Attributes[AttributeKey.LayoutType], image.PrintSettingAttributes[AttributeKey.LayoutType]);

            service.RemoveHistoryImage(image);
            Assert.False(File.Exists(image.Path) || File.Exists(image.JSONPath));
            Assert.Empty(service.EnumHistoryImages());
        }

        [Fact]
        public async Task Save_print_history_switch_is_kept()
        {
            static CellItem Switch(AppSettingsViewModel vm) => vm.CellItems.First(c => c.Type == CellItem.CellType.SwitchCell);
            var settings = new AppSettingsViewModel();
            Assert.True(Switch(settings).IsOn);

            await settings.CellTapped.Execute(Switch(settings));
            Assert.False(PreferenceUtil.Load(PreferenceKey.IsSavePrintHistory, true));
            Assert.False(Switch(new AppSettingsViewModel()).IsOn);

            await settings.CellTapped.Execute(Switch(settings));
            Assert.True(Switch(new AppSettingsViewModel()).IsOn);
        }
    }
}
