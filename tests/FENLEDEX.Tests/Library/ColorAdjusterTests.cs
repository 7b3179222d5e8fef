/*
 * Runs ColorAdjuster on an 8×8 grey bitmap: maximum luminance must raise the red channel of pixel
 * (3,3) above 100, and default settings must leave that pixel exactly (100, 100, 100).
 */
using System.Threading;
using FENLEDEX.Library.ColorAdjust;
using FENLEDEX.Library.Layout;
using SkiaSharp;
using Xunit;

namespace FENLEDEX.Tests.Library
{
    public class ColorAdjusterTests
    {
        private static SKBitmap Grey()
        {
            // The grey colour is opaque because SKColor's alpha defaults to 255, so premultiplied
            // storage keeps the channels at exactly 100.
            var bitmap = new SKBitmap(new SKImageInfo(8, 8, SKColorType.Rgba8888, SKAlphaType.Premul));
            bitmap.Erase(new SKColor(100, 100, 100));
            return bitmap;
        }

        [Fact]
        public void RaisedLuminanceBrightensAndResetLeavesPixels()
        {
            using var brightened = Grey();
            ColorAdjuster.ColorAdjust(new ImagePointer(brightened), new ColorAdjustSettings { Luminanse = ColorAdjustSettings.MaxLevel }, CancellationToken.None);
            Assert.True(brightened.GetPixel(3, 3).Red > 100);

            using var untouched = Grey();
            ColorAdjuster.ColorAdjust(new ImagePointer(untouched), new ColorAdjustSettings(), CancellationToken.None);
            Assert.Equal(new SKColor(100, 100, 100), untouched.GetPixel(3, 3));
        }
    }
}
