/*
 * Gives shared Xamarin.Forms code, through its IUIInfo dependency, tablet detection via UIUtils,
 * system display density and width, and fixed generic font family names.
 */
using Android.Content.Res;

using FENLEDEX.Common;

[assembly: Xamarin.Forms.Dependency(typeof(FENLEDEX.Android.Common.UIInfo))]

namespace FENLEDEX.Android.Common
{
    public class UIInfo : IUIInfo
    {
        public static readonly string SansSarif = "sans-serif";
        public static readonly string Monospace = "monospace";
        public static readonly string Cursive = "cursive";
        public static readonly string Verdana = "verdana";

        public bool IsTablet()
        {
            return UIUtils.IsTablet();
        }

        public float ScreenScale()
        {
            // Density is pixels per dp, e.g. 2.0 means one dp spans two pixels.
            return global::Android.Content.Res.Resources.System.DisplayMetrics.Density;
        }

        public float ScreenWidth()
        {
            // Width is in physical pixels, not dp, and follows the current orientation's metrics.
            return global::Android.Content.Res.Resources.System.DisplayMetrics.WidthPixels;
        }

        public string SansSarifFontName { get { return SansSarif; } }
        public string MonospaceFontName { get { return Monospace; } }
        public string CursiveFontName { get { return Cursive; } }
        public string VerdanaFontName { get { return Verdana; } }
    }
}
