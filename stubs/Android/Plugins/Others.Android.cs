// Stand-ins for the Android parts of CarouselView.FormsPlugin, ZXing.Net.Mobile and SkiaSharp.Views:
// the start-up calls (nothing to set up here), the barcode writer that renders into an Android bitmap
// (black modules on white, with ZXing.Net), and the SkiaSharp.Views.Android namespace.
using System;
using ZXing;
using ZXing.Common;
using ZXing.Rendering;
using ABitmap = Android.Graphics.Bitmap;

namespace CarouselView.FormsPlugin.Android
{
    public class CarouselViewRenderer
    {
        public static void Init()
        {
        }
    }
}

namespace ZXing.Net.Mobile.Forms.Android
{
    public static class Platform
    {
        public static void Init()
        {
        }
    }
}

namespace ZXing.Mobile
{
    public class BarcodeWriter : BarcodeWriter<ABitmap>
    {
        public BarcodeWriter()
        {
            Renderer = new BitmapRenderer();
        }
    }

    public class BitmapRenderer : IBarcodeRenderer<ABitmap>
    {
        public global::Android.Graphics.Color Foreground { get; set; } = global::Android.Graphics.Color.Black;

        public global::Android.Graphics.Color Background { get; set; } = global::Android.Graphics.Color.White;

        public ABitmap Render(BitMatrix matrix, BarcodeFormat format, string content) => Render(matrix, format, content, null);

        /// <summary>One pixel per module.</summary>
        public ABitmap Render(BitMatrix matrix, BarcodeFormat format, string content, EncodingOptions options)
        {
            var bitmap = ABitmap.CreateBitmap(matrix.Width, matrix.Height, ABitmap.Config.Argb8888);
            var native = bitmap.Native;
            var fore = new SkiaSharp.SKColor((uint)Foreground.ToArgb());
            var back = new SkiaSharp.SKColor((uint)Background.ToArgb());
            for (var y = 0; y < matrix.Height; y++)
            {
                for (var x = 0; x < matrix.Width; x++)
                {
                    native.SetPixel(x, y, matrix[x, y] ? fore : back);
                }
            }
            bitmap.HasAlpha = Foreground.A != 255 || Background.A != 255;
            return bitmap;
        }
    }
}

namespace SkiaSharp.Views.Android
{
    public static class AndroidExtensions
    {
    }
}
