using System.Linq;
using FENLEDEX.Library.DateGlyphs;
using SkiaSharp;
using Xunit;

namespace FENLEDEX.Tests.Library
{
    public class DateGlyphsTests
    {
        /// <summary>
        /// A date maps to one glyph picture per digit or slash, in order, other characters
        /// dropped; every glyph is an embedded picture that decodes.
        /// </summary>
        [Fact]
        public void DateMapsToEmbeddedGlyphPicturesInOrder()
        {
            var glyphs = DateGlyphsService.Instance.GetGlyphs("2026/12/13 (Sun)");
            var expected = "2026/12/13".Select(c => "FENLEDEX.Library.Resources.DateGlyphs.date_glyph_" + (c == '/' ? "slash" : c.ToString()) + ".png");
            Assert.Equal(expected, glyphs.Paths);

            var assembly = typeof(DateGlyphsService).Assembly;
            Assert.All(DateGlyphsService.Instance.GetGlyphs("0123456789/").Paths, path =>
            {
                using (var stream = assembly.GetManifestResourceStream(path))
                using (var bitmap = SKBitmap.Decode(stream))
                {
                    Assert.True(bitmap.Height > 0, path);
                }
            });
        }
    }
}
