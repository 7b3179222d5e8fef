using System.Linq;
using FENLEDEX.Library.Common;
using FENLEDEX.Library.Layout;
using FENLEDEX.Library.PrintCapabilities;
using SkiaSharp;
using Xunit;
using static FENLEDEX.Library.Constants.PrinterTypeConstans;

namespace FENLEDEX.Tests.Library
{
    public class LayoutPagingTests
    {
        /// <summary>
        /// Ten photos on 4-up take three pages: trailing empty-frame pictures are dropped, and the
        /// last page fills its two free frames with the empty frame.
        /// </summary>
        [Fact]
        public void FixedLayoutPagesAndPadsTheLastPage()
        {
            var empty = new TestPhoto("empty", SKColors.White);
            var creator = new LayoutCreator();
            creator.Initialize(LayoutType.Nup_4, PaperType.P, TestPhoto.Many(10).Concat(Enumerable.Repeat<IBaseImage>(empty, 3)), empty);

            Assert.Equal(3, creator.GetPageCount());
            var last = creator.CreateLayoutPage(2, TestPhoto.Settings(PrinterType.CP, LayoutType.Nup_4, PaperType.P).Attributes);
            Assert.Equal(new[] { "photo8", "photo9", "empty", "empty" }, last.ImageForms.Select(f => f.BaseImage.Id));
            Assert.Equal(new[] { true, true, false, false }, last.ImageForms.Select(f => f.IsValid));
        }

        /// <summary>Ten photos on shuffle 8 take two pages of five each, every photo once.</summary>
        [Fact]
        public void ShuffleSpreadsPhotosEvenlyOverPages()
        {
            var photos = TestPhoto.Many(10);
            var creator = new LayoutCreator();
            creator.Initialize(LayoutType.Shuffle_8, PaperType.P, photos);
            var attributes = TestPhoto.Settings(PrinterType.CP, LayoutType.Shuffle_8, PaperType.P).Attributes;

            Assert.Equal(2, creator.GetPageCount());
            var pages = Enumerable.Range(0, 2).Select(i => creator.CreateLayoutPage(i, attributes)).ToList();
            Assert.All(pages, p => Assert.Equal(5, p.ImageForms.Count));
            Assert.Equal(photos.Select(p => p.Id), pages.SelectMany(p => p.ImageForms.Select(f => f.BaseImage.Id)));
        }

        /// <summary>Fill-all rounds up to whole pages; repeat (ID photo) and shuffle layouts have no fixed count.</summary>
        [Fact]
        public void FillAllPagesCountRoundsUpExceptRepeatAndShuffle()
        {
            int Count(LayoutType layout) => LayoutCreator.GetFillAllPageImageCount(TestPhoto.Settings(PrinterType.CP, layout, PaperType.P).Attributes, 5);

            Assert.Equal(8, Count(LayoutType.Nup_4));
            Assert.Equal(-1, Count(LayoutType.IdPhoto_2x2i));
            Assert.Equal(-1, Count(LayoutType.Shuffle_8));
        }
    }
}
