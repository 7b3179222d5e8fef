// Stand-in for Android.Content.Res: the screen's metrics and configuration (from StubHost) and the app's
// drawables (found by name in StubHost.ResourceDirectories, the name coming from the app's Resource class).
using System;
using Android.Graphics.Drawables;
using Android.Util;

namespace Android.Content.Res
{
    public class Resources : Java.Lang.Object
    {
        internal static Resources App { get; } = new Resources();

        /// <summary>The system's resources (screen metrics only).</summary>
        public static Resources System { get; } = new Resources();

        public DisplayMetrics DisplayMetrics => DisplayMetrics.FromHost();

        public Configuration Configuration => new Configuration();

        /// <summary>The drawable with this id; a known id whose picture is not there gives a blank one.</summary>
        public Drawable GetDrawable(int id)
        {
            if (ResourceTable.GetName(id) == null)
            {
                throw new NotFoundException("Resource ID #0x" + id.ToString("x"));
            }
            var path = ResourceTable.FindFile(id);
            var bitmap = path == null ? null : Graphics.BitmapFactory.DecodeFile(path, null);
            return bitmap != null ? new BitmapDrawable(bitmap) : new ColorDrawable(Graphics.Color.Transparent);
        }

        public class NotFoundException : Java.Lang.Throwable
        {
            public NotFoundException(string name) : base(name)
            {
            }
        }
    }

    public class Configuration : Java.Lang.Object
    {
        public Configuration()
        {
            var d = StubHost.Density;
            ScreenWidthDp = (int)(StubHost.ScreenWidthPixels / d);
            ScreenHeightDp = (int)(StubHost.ScreenHeightPixels / d);
            SmallestScreenWidthDp = Math.Min(ScreenWidthDp, ScreenHeightDp);
            DensityDpi = (int)(d * 160);
        }

        public int ScreenWidthDp { get; set; }

        public int ScreenHeightDp { get; set; }

        public int SmallestScreenWidthDp { get; set; }

        public int DensityDpi { get; set; }
    }

    public class ColorStateList : Java.Lang.Object
    {
        private readonly int[][] _states;
        private readonly int[] _colors;

        public ColorStateList(int[][] states, int[] colors)
        {
            _states = states;
            _colors = colors;
        }

        /// <summary>The colour for a view in no particular state (the last entry's).</summary>
        public int DefaultColor => _colors.Length > 0 ? _colors[_colors.Length - 1] : 0;
    }
}
