// Stand-in for Android.Util: display metrics (from StubHost's screen), sizes, attribute sets and units.
namespace Android.Util
{
    /// <summary>
    /// Display metrics are copied from the host's screen values instead of being read from a
    /// device; the other types only hold what they are given.
    /// </summary>
    public sealed class DisplayMetrics : Java.Lang.Object
    {
        public float Density { get; set; }

        public int WidthPixels { get; set; }

        public int HeightPixels { get; set; }

        internal static DisplayMetrics FromHost()
        {
            return new DisplayMetrics
            {
                Density = StubHost.Density,
                WidthPixels = StubHost.ScreenWidthPixels,
                HeightPixels = StubHost.ScreenHeightPixels,
            };
        }
    }

    public sealed class Size : Java.Lang.Object
    {
        public Size(int width, int height)
        {
            Width = width;
            Height = height;
        }

        public int Width { get; }

        public int Height { get; }

        public override string ToString() => Width + "x" + Height;
    }

    public sealed class SizeF : Java.Lang.Object
    {
        public SizeF(float width, float height)
        {
            Width = width;
            Height = height;
        }

        public float Width { get; }

        public float Height { get; }

        public override string ToString() => Width + "x" + Height;
    }

    public class AndroidRuntimeException : Java.Lang.Throwable
    {
        public AndroidRuntimeException(string message) : base(message)
        {
        }
    }

    public interface IAttributeSet
    {
    }

    public enum ComplexUnitType
    {
        Px = 0,
        Dip = 1,
        Sp = 2,
        Pt = 3,
        In = 4,
        Mm = 5,
    }
}
