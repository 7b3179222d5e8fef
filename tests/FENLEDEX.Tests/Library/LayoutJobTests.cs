/*
 * Lays out a first page with LayoutCreator from numbered TestPhotos and the starting settings,
 * then renders it to a bitmap. Pixels are checked against each photo's colour at positions taken
 * from the page's LayoutMap. The second test applies a filter and compares the centre pixel with
 * the photo's colour and a border pixel with white.
 */
using System.Drawing;
using System.Linq;
using FENLEDEX.Library.Layout;
using FENLEDEX.Library.PrintCapabilities;
using SkiaSharp;
using Xunit;
using static FENLEDEX.Library.Constants.PrinterTypeConstans;

namespace FENLEDEX.Tests.Library
{
    public class LayoutJobTests
    {
        /// <summary>
        /// One row per layout job: the first page is laid out with the app's starting settings and
        /// rendered; every frame shows its photo edge to edge, and just outside the frame it does not.
        /// </summary>
        [Theory]
        [InlineData(PrinterType.CP, LayoutType.Single, PaperType.P, false, 1)]
        [InlineData(PrinterType.CP1500, LayoutType.Single, PaperType.C, true, 1)]
        [InlineData(PrinterType.CP, LayoutType.Nup_4, PaperType.L, false, 4)]
        [InlineData(PrinterType.CP, LayoutType.Bookmark_Bottom, PaperType.P, false, 3)]
        [InlineData(PrinterType.CP, LayoutType.Shuffle_8, PaperType.P, false, 8)]
        [InlineData(PrinterType.CP, LayoutType.Combination_4x3, PaperType.P, false, 5)]
        [InlineData(PrinterType.CP, LayoutType.IdPhoto_35x45, PaperType.P, false, 1)]
        [InlineData(PrinterType.CP1500, LayoutType.Seal_Mini, PaperType.C, false, 3)]
        [InlineData(PrinterType.QX10, LayoutType.Square_Single, PaperType.SB, true, 1)]
        [InlineData(PrinterType.QX10, LayoutType.Square_T90, PaperType.SB, true, 3)]
        public void PageShowsEachPhotoInItsFrame(PrinterType printer, LayoutType layout, PaperType paper, bool borderless, int photos)
        {
            var settings = TestPhoto.Settings(printer, layout, paper);
            // Borderless is overwritten after the starting settings are built, so each row picks
            // its own value whatever the default is.
            settings.SetStringValue(AttributeKey.Borderless, (borderless ? Borderless.True : Borderless.False).ToString());
            var creator = new LayoutCreator();
            creator.Initialize(layout, paper, TestPhoto.Many(photos));

            var page = creator.CreateLayoutPage(0, settings.Attributes);
            using (var picture = TestPhoto.Render(page))
            {
                var map = page.LayoutMap;
                // The bitmap covers exactly the printing rect, which is why page coordinates are
                // later turned into pixels by subtracting its origin.
                Assert.Equal(map.PrintingRect.Size.ToSize(), new Size(picture.Width, picture.Height));
                Assert.NotEmpty(map.ImageSections);
                foreach (var section in map.ImageSections)
                {
                    // ImageIndex counts from 1, so 1 is subtracted to index ImageForms. The cast
                    // holds because every image comes from TestPhoto.Many.
                    var color = ((TestPhoto)page.ImageForms[section.ImageIndex - 1].BaseImage).Color;
                    // The visible frame is the part of the draw rect inside the clip rect. It is
                    // moved into bitmap coordinates and cut to the bitmap's bounds.
                    var frame = RectangleF.Intersect(section.DrawRect, section.ClipRect);
                    frame.Offset(-map.PrintingRect.X, -map.PrintingRect.Y);
                    frame = RectangleF.Intersect(frame, new RectangleF(0, 0, picture.Width, picture.Height));
                    // Shrinking by 4 pixels keeps samples off blended edges. A frame at (0, 0)
                    // sized 100×80 becomes (4, 4) sized 92×72, so the samples fall at (4, 4), (96,
                    // 76) and (50, 40).
                    frame.Inflate(-4, -4);
                    int midY = (int)(frame.Top + frame.Height / 2);
                    foreach (var (x, y) in new[] { (frame.Left, frame.Top), (frame.Right, frame.Bottom), (frame.Left + frame.Width / 2, midY) })
                    {
                        Assert.True(TestPhoto.Near(picture.GetPixel((int)x, (int)y), color), $"{section.ImageIndex} at {x},{y}");
                    }
                    // Requiring at least 12 pixels means the sample at Left − 8 lands at x ≥ 4,
                    // inside the bitmap.
                    if (frame.Left >= 12)
                    {
                        Assert.False(TestPhoto.Near(picture.GetPixel((int)frame.Left - 8, midY), color), $"left of {section.ImageIndex}");
                    }
                }
            }
        }

        /// <summary>The filter changes the photo but not the white border around it.</summary>
        [Fact]
        public void FilterChangesThePhotoOnly()
        {
            var settings = TestPhoto.Settings(PrinterType.CP, LayoutType.Single, PaperType.P);
            settings.SetStringValue(AttributeKey.FilterType, FilterType.Crossprocess.ToString());
            var creator = new LayoutCreator();
            creator.Initialize(LayoutType.Single, PaperType.P, TestPhoto.Many(1));

            var page = creator.CreateLayoutPage(0, settings.Attributes);
            using (var picture = TestPhoto.Render(page))
            {
                var origin = page.LayoutMap.PrintingRect.Location;
                var photo = picture.GetPixel(picture.Width / 2, picture.Height / 2);
                // The test takes page point (24, 900) as lying in the white border of Single on P,
                // and subtracts the printing origin to turn it into a pixel.
                var border = picture.GetPixel((int)(24 - origin.X), (int)(900 - origin.Y));
                // The photo is photo0, so its colour is Palette[0]. The filter must move it beyond
                // Near's tolerance.
                Assert.False(TestPhoto.Near(photo, new SKColor(220, 30, 30)));
                // Crossprocess would turn white into (255, 255, 217).
                Assert.True(border.Red > 245 && border.Green > 245 && border.Blue > 245, border.ToString());
            }
        }
    }
}
