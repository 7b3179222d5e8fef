/*
 * Runs the singleton PhotoSelectionService's Check against two kinds of limit: picture size and
 * aspect ratio under the CP panorama layout, and the photo count under the QX10 single layout.
 * Check reads the current printer type, the selected layout category and TempSelectedPhotos, so
 * each test sets all three before checking.
 */
using System.Threading.Tasks;
using FENLEDEX.Android.Models.Photo;
using FENLEDEX.Library.PrintCapabilities;
using FENLEDEX.Models.Photo;
using Xunit;
using static FENLEDEX.Library.Constants.PrinterTypeConstans;
using static FENLEDEX.Models.Photo.PhotoSelectionService;

namespace FENLEDEX.Tests.AppTests
{
    /// <summary>The check each picked photo goes through (PhotoSelectionService.Check).</summary>
    [Collection("App")]
    public class PhotoSelectionTests
    {
        /// <summary>
        /// Only the id and the size are set, and these are all that these cases vary.
        /// </summary>
        private static Photo Picture(string id, int width, int height) => new Photo { Id = id, Width = width, Height = height };

        /// <summary>
        /// Each limit is tested in both orientations. 3000×1000 is exactly 3:1 and passes while
        /// 3001×1000 fails, so a ratio equal to the limit is allowed. 63×189 is also 3:1 but fails
        /// on its 63-pixel short side.
        /// </summary>
        [Theory]
        [InlineData(63, 189, CheckResult.InvalidPhotoError)]     // short side under 64 (3:1, a panorama the printer takes)
        [InlineData(189, 63, CheckResult.InvalidPhotoError)]
        [InlineData(35001, 11667, CheckResult.InvalidPhotoError)]  // long side over 35000
        [InlineData(11667, 35001, CheckResult.InvalidPhotoError)]
        [InlineData(3001, 1000, CheckResult.InvalidPhotoError)]   // wider than 3:1 for a panorama
        [InlineData(1000, 3001, CheckResult.InvalidPhotoError)]
        [InlineData(3000, 1000, CheckResult.NoError)]
        public async Task Picture_size_and_aspect_are_checked(int width, int height, CheckResult expected)
        {
            // The printer type is app-wide static state, so it must be set here rather than
            // assumed from another test.
            FENLEDEX.App.ApplicationCurrentDataModel.PrinterDataModel.CurrentPrinterType = PrinterType.CP;
            var service = Instance;
            // Clearing the list keeps photos left by another test from producing MaxNumError
            // instead of the size result.
            service.TempSelectedPhotos.Clear();
            service.SelectedLayoutCategory = LayoutCategory.CP_PANO_SINGLE;

            Assert.Equal(expected, await service.Check(Picture("p", width, height)));
        }

        [Fact]
        public async Task Selection_stops_at_the_limit_of_the_layout()
        {
            FENLEDEX.App.ApplicationCurrentDataModel.PrinterDataModel.CurrentPrinterType = PrinterType.QX10;
            var service = Instance;
            service.TempSelectedPhotos.Clear();
            service.SelectedLayoutCategory = LayoutCategory.QX10_SINGLE;
            // Fills the selection to exactly MaxSelectableNumQX10Single, and each photo must still
            // pass on the way.
            for (int i = 0; i < MaxSelectableNumQX10Single; i++)
            {
                var photo = Picture("p" + i, 800, 600);
                Assert.Equal(CheckResult.NoError, await service.Check(photo));
                service.TempSelectedPhotos.Add(photo);
            }

            // A new id beyond the limit is refused.
            Assert.Equal(CheckResult.MaxNumError, await service.Check(Picture("one more", 800, 600)));
            // With the list full, "p0" is expected to pass, because its id is already in the
            // selection.
            Assert.Equal(CheckResult.NoError, await service.Check(Picture("p0", 800, 600)));

            // The same full list is accepted under QX10_NUP, so the limit follows the layout
            // category and not the printer.
            service.SelectedLayoutCategory = LayoutCategory.QX10_NUP;
            Assert.Equal(CheckResult.NoError, await service.Check(Picture("one more", 800, 600)));
            // The selection and layout are reset so later tests in the collection start empty.
            service.TempSelectedPhotos.Clear();
            service.SelectedLayoutCategory = LayoutCategory.NONE;
        }
    }
}
