/*
 * Checks, for each printer type, the categories PrintSettings offers, the layouts and papers of
 * each category, the attribute keys its starting settings carry, and its finish and overcoat
 * options. It then lays out one photo on every known layout info of those categories and expects a
 * single page.
 */
using System.Linq;
using FENLEDEX.Library.Layout;
using FENLEDEX.Library.Layout.Information;
using FENLEDEX.Library.PrintCapabilities;
using FENLEDEX.Library.PrintSettings;
using Xunit;
using static FENLEDEX.Library.Constants.PrinterTypeConstans;

namespace FENLEDEX.Tests.Library
{
    public class CapabilityTests
    {
        /// <summary>
        /// Per printer: its categories, each offering layouts of that category only, starting
        /// settings that name a real layout, the keys that depend on printer and category, and
        /// a first page for every layout and paper of those categories.
        /// </summary>
        [Theory]
        [InlineData(PrinterType.QX10)]
        [InlineData(PrinterType.CP)]
        [InlineData(PrinterType.CP1500)]
        public void PrinterOffersItsCategoriesKeysAndValues(PrinterType printer)
        {
            bool qx = printer == PrinterType.QX10, cp1500 = printer == PrinterType.CP1500;
            var categories = PrintSettings.GetCategoryList(printer).ToList();
            // QX10 has two categories and every other printer seven.
            Assert.Equal(qx ? 2 : 7, categories.Count);

            foreach (var category in categories)
            {
                var layouts = PrintSettings.GetValueList<LayoutType>(printer, category, AttributeKey.LayoutType).ToList();
                var papers = PrintSettings.GetValueList<PaperType>(printer, category, AttributeKey.PaperType).ToList();
                Assert.NotEmpty(layouts);
                Assert.All(layouts, l => Assert.Equal(category, l.ToLayoutCategory()));
                // QX10 categories must offer exactly these four papers in this order, and other
                // printers must not offer this exact sequence.
                Assert.Equal(qx, papers.SequenceEqual(new[] { PaperType.SB, PaperType.TopTabPaper, PaperType.LeftTabPaper, PaperType.RightTabPaper }));

                // Starting settings built from the first paper and layout must resolve to a layout
                // info, so the first list entries cannot form a combination with no layout.
                var settings = new PrintSettings(printer, category, new PaperSetting { Paper = papers[0], Layout = layouts[0] });
                var attributes = new PrintAttributes(settings.Attributes);
                Assert.NotNull(LayoutInfoGetterService.Instance.Get(attributes.LayoutType, attributes.PaperType, attributes.Borderless, attributes.BorderWidthType));
                var keys = settings.Attributes.Keys.ToList();
                Assert.Equal(qx, keys.Contains(AttributeKey.CornerRadius));
                Assert.Equal(!qx, keys.Contains(AttributeKey.BorderColor));
                // Since && binds tighter than ||, OvercoatType is expected in every QX10 category,
                // and on CP1500 only in Single, Nup and Combination.
                Assert.Equal(qx || cp1500 && (category == LayoutCategory.Single || category == LayoutCategory.Nup || category == LayoutCategory.Combination),
                    keys.Contains(AttributeKey.OvercoatType));
                Assert.Equal(category == LayoutCategory.Single || category == LayoutCategory.SquareSingle, keys.Contains(AttributeKey.DateType));
            }

            // These counts are read from the first category only.
            Assert.Equal(cp1500 ? 3 : 1, PrintSettings.GetStringValueList(printer, categories[0], AttributeKey.PrintFinishType).Count());
            // All eight overcoats on CP1500, QX without Heart_Rotate (OVERCOAT_5), none on CP.
            Assert.Equal(qx ? 7 : cp1500 ? 8 : 0, PrintSettings.GetStringValueList(printer, categories[0], AttributeKey.OvercoatType).Count());

            // Each layout and paper pair of this printer's categories, given one photo, must give
            // a page count of exactly 1.
            foreach (var info in LayoutInfoGetterService.Instance.LayoutInfos.Where(i => categories.Contains(i.LayoutType.ToLayoutCategory())))
            {
                var creator = new LayoutCreator();
                creator.Initialize(info.LayoutType, info.PaperType, TestPhoto.Many(1));
                Assert.Equal(1, creator.GetPageCount());
            }
        }
    }
}
