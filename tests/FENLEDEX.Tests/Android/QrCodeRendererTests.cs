/*
 * Renders a string as a QR code through the platform renderer and decodes the returned stream with
 * SkiaSharp. It then turns the pixels into packed RGB bytes and reads them back with ZXing. The
 * test passes only if the picture is exactly the requested size and the text survives the round
 * trip unchanged.
 */
using System.Collections.Generic;
using FENLEDEX.Android.Models.Renderer;
using FENLEDEX.Models.Renderer;
using SkiaSharp;
using Xunit;
using ZXing;

namespace FENLEDEX.Tests.Android
{
    [Collection("Phone")]
    public class QrCodeRendererTests
    {
        /// <summary>
        /// The QR tool's picture is a square of the size asked for that ZXing reads back to the same
        /// text, non-ASCII characters included (UTF-8).
        /// </summary>
        [Fact]
        public void QrCodeReadsBackToItsText()
        {
            const string text = "https://photo.example/アルバム?id=42";
            IQrCodeRenderer renderer = new QrCodeRenderer_Android();
            renderer.DrawQrCode(out var stream, text, 300);

            using (stream)
            using (var bitmap = SKBitmap.Decode(stream))
            {
                Assert.Equal(300, bitmap.Width);
                Assert.Equal(300, bitmap.Height);
                // Three bytes per pixel, in the row-major order of bitmap.Pixels that RGB24
                // expects; a 300×300 picture gives 270000 bytes.
                var rgb = new byte[bitmap.Width * bitmap.Height * 3];
                var i = 0;
                foreach (var c in bitmap.Pixels)
                {
                    rgb[i++] = c.Red;
                    rgb[i++] = c.Green;
                    rgb[i++] = c.Blue;
                }
                var reader = new BarcodeReaderGeneric();
                // Limiting the reader to QR codes and letting it try harder means a failure points
                // at the picture, not at the reader guessing a format.
                reader.Options.PossibleFormats = new List<BarcodeFormat> { BarcodeFormat.QR_CODE };
                reader.Options.TryHarder = true;
                var result = reader.Decode(new RGBLuminanceSource(rgb, bitmap.Width, bitmap.Height, RGBLuminanceSource.BitmapFormat.RGB24));
                // The null-conditional makes a failed decode (a null result) fail the comparison
                // instead of throwing a NullReferenceException.
                Assert.Equal(text, result?.Text);
            }
        }
    }
}
