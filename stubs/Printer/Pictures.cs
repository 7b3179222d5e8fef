// Stand-in for the photo printer (a device): what it prints, as files a run can look at. The page data the app
// sends (JPEG, or for CP the photo file as it is) is kept as received and decoded with SkiaSharp into a PNG; the
// overcoat data is a 1-bit pattern, drawn as a black and white PNG.
using System.IO;
using System.Runtime.InteropServices;
using SkiaSharp;

namespace Printer
{
    internal static class Pictures
    {
        /// <summary>Saves pageNNN.jpg/.png/.bin as received and pageNNN.png decoded; returns what was written.</summary>
        public static string SavePage(string dir, int no, byte[] data)
        {
            string ext = data.Length > 2 && data[0] == 0xFF && data[1] == 0xD8 ? ".jpg" : data.Length > 4 && data[0] == 0x89 && data[1] == 'P' ? ".received.png" : ".bin";
            string raw = Path.Combine(dir, $"page{no:D3}{ext}");
            File.WriteAllBytes(raw, data);
            using (var bitmap = SKBitmap.Decode(data))
            {
                if (bitmap == null)
                {
                    return $"{raw} (not a picture SkiaSharp can decode)";
                }
                string png = Path.Combine(dir, $"page{no:D3}.png");
                Write(bitmap, png);
                return $"{png} {bitmap.Width}x{bitmap.Height} (as received: {raw})";
            }
        }

        /// <summary>One bit a pixel, first pixel in the high bit, rows of data.Length / height bytes.</summary>
        public static string SaveOvercoat(string dir, int no, byte[] data, int width, int height)
        {
            string raw = Path.Combine(dir, $"page{no:D3}-overcoat.bin");
            File.WriteAllBytes(raw, data);
            if (width <= 0 || height <= 0 || width > 10000 || height > 10000 || data.Length / height * 8 < width)
            {
                return $"{raw} (size {width}x{height} does not fit the data)";
            }
            int stride = data.Length / height;
            using (var bitmap = new SKBitmap(width, height, SKColorType.Gray8, SKAlphaType.Opaque))
            {
                var pixels = new byte[bitmap.RowBytes * height];
                for (int y = 0; y < height; y++)
                {
                    for (int x = 0; x < width; x++)
                    {
                        bool on = (data[y * stride + x / 8] & (0x80 >> (x % 8))) != 0;
                        pixels[y * bitmap.RowBytes + x] = on ? (byte)255 : (byte)0;
                    }
                }
                Marshal.Copy(pixels, 0, bitmap.GetPixels(), pixels.Length);
                string png = Path.Combine(dir, $"page{no:D3}-overcoat.png");
                Write(bitmap, png);
                return $"{png} {width}x{height} (as received: {raw})";
            }
        }

        private static void Write(SKBitmap bitmap, string path)
        {
            using (var image = SKImage.FromBitmap(bitmap))
            using (var encoded = image.Encode(SKEncodedImageFormat.Png, 100))
            using (var file = File.Create(path))
            {
                encoded.SaveTo(file);
            }
        }
    }
}
