using System.Linq;
using System.Reflection;
using FENLEDEX.Library.Common;
using FENLEDEX.Library.DateGlyphs;
using SkiaSharp;

namespace FENLEDEX.Models.Layout
{
    /// <summary>
    /// Draws a date text with the date glyph pictures of the library, one picture per character,
    /// in a row at the bottom right corner of the given bounds (page coordinates).
    /// </summary>
    public class DateRenderer
    {
        /// <summary>
        /// Height of the glyphs as a part of the shorter side of the bounds.
        /// </summary>
        public const float GlyphHeightRatio = 0.05f;

        public void DrawDateText(string text, SKCanvas canvas, AffineMatrix pageMatrix, SKRect bounds)
        {
            if (string.IsNullOrEmpty(text) || canvas == null || bounds.Width <= 0 || bounds.Height <= 0)
            {
                return;
            }

            var glyphs = DateGlyphsService.Instance.GetGlyphs(text);
            var assembly = typeof(DateGlyphsService).GetTypeInfo().Assembly;
            var bitmaps = glyphs.Paths.Select(path =>
            {
                using (var stream = assembly.GetManifestResourceStream(path))
                {
                    return stream == null ? null : SKBitmap.Decode(stream);
                }
            }).Where(bitmap => bitmap != null && bitmap.Height > 0).ToList();

            float glyphHeight = System.Math.Min(bounds.Width, bounds.Height) * GlyphHeightRatio;
            float totalWidth = bitmaps.Sum(bitmap => bitmap.Width * glyphHeight / bitmap.Height);

            canvas.Save();
            if (pageMatrix != null)
            {
                var skMatrix = SKMatrix.CreateIdentity();
                skMatrix.Values = pageMatrix.GetArray();
                canvas.SetMatrix(skMatrix);
            }

            using (var paint = new SKPaint { IsAntialias = true, FilterQuality = SKFilterQuality.High })
            {
                float x = bounds.Right - totalWidth;
                foreach (var bitmap in bitmaps)
                {
                    float width = bitmap.Width * glyphHeight / bitmap.Height;
                    canvas.DrawBitmap(bitmap, new SKRect(x, bounds.Bottom - glyphHeight, x + width, bounds.Bottom), paint);
                    x += width;
                    bitmap.Dispose();
                }
            }
            canvas.Restore();
        }
    }
}
