// Stand-in for SkiaSharp.Views.Forms.Extensions (SkiaSharp.Views.Forms package): the conversions from
// Xamarin.Forms types that the app calls.
using Xamarin.Forms;

namespace SkiaSharp.Views.Forms
{
    public static class Extensions
    {
        public static SKColor ToSKColor(this Color color)
        {
            return new SKColor((byte)(color.R * 255), (byte)(color.G * 255), (byte)(color.B * 255), (byte)(color.A * 255));
        }

        public static SKSize ToSKSize(this Size size)
        {
            return new SKSize((float)size.Width, (float)size.Height);
        }

        public static SKRect ToSKRect(this Rectangle rect)
        {
            return new SKRect((float)rect.Left, (float)rect.Top, (float)rect.Right, (float)rect.Bottom);
        }
    }
}
