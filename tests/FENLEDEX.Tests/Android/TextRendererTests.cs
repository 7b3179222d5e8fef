/*
 * Draws two lines of bold red text on white through the text renderer and decodes the stream it
 * returns. The test checks that the bitmap has the size DrawText reported. It checks that every
 * pixel in a band as wide as the floored left margin, on all four edges, is exactly white.
 * Strongly red pixels are counted separately for the top and bottom halves, so a missing second
 * line fails the test.
 */
using System;
using FENLEDEX.Android.Models.Renderer;
using FENLEDEX.Models.Renderer;
using SkiaSharp;
using Xunit;
using Color = Xamarin.Forms.Color;

namespace FENLEDEX.Tests.Android
{
    [Collection("Phone")]
    public class TextRendererTests
    {
        /// <summary>
        /// The text tool's picture: a PNG of the size reported, the margin band plain background, and
        /// the text colour inside it, in both halves for two lines.
        /// </summary>
        [Fact]
        public void DrawsTextInsideABackgroundMargin()
        {
            using (new PhoneRoot())
            {
                var attribute = new TextAttribute
                {
                    FontFamily = FontKind.SansSerif,
                    Align = FontAlign.Left,
                    Style = FontStyle.Bold,
                    TextColor = Color.Red,
                    BackGroundColor = Color.White,
                };
                var renderer = new TextRenderer();
                var size = renderer.DrawText(out var stream, "Photo\nDay", 40, attribute);
                // Flooring keeps a fractional margin from taking in a pixel column that the text's
                // anti-aliasing may already touch. Only the left margin is read, and it is applied
                // to every edge.
                var margin = (int)Math.Floor(renderer.GetTextMargin(40, attribute).Left);

                using (stream)
                using (var bitmap = SKBitmap.Decode(stream))
                {
                    Assert.Equal((int)size.Width, bitmap.Width);
                    Assert.Equal((int)size.Height, bitmap.Height);
                    Assert.True(margin > 0);
                    var red = new int[2];
                    for (var y = 0; y < bitmap.Height; y++)
                    {
                        for (var x = 0; x < bitmap.Width; x++)
                        {
                            var c = bitmap.GetPixel(x, y);
                            // A pixel is in the band if it is within margin of any edge; with
                            // margin 8 in a 200-wide bitmap, that means x below 8 or x at 192 and
                            // above.
                            var inMargin = x < margin || y < margin || x >= bitmap.Width - margin || y >= bitmap.Height - margin;
                            if (inMargin)
                            {
                                // The comparison is exact, so any anti-aliased text bleeding into
                                // the margin fails here.
                                Assert.Equal(SKColors.White, c);
                            }
                            else if (c.Red > 200 && c.Green < 60 && c.Blue < 60)
                            {
                                // The thresholds count only clearly red pixels, skipping the pink
                                // edge pixels of the glyphs; rows above Height/2 count for the
                                // first line.
                                red[y < bitmap.Height / 2 ? 0 : 1]++;
                            }
                        }
                    }
                    // Each half needs more than 1% of all pixels, with integer division; for a
                    // 400×200 bitmap that is more than 800 red pixels per half.
                    Assert.All(red, n => Assert.True(n > bitmap.Width * bitmap.Height / 100, $"text pixels per half: {red[0]}, {red[1]}"));
                }
            }
        }
    }
}
