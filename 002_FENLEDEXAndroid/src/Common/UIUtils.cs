/*
 * Converts between dp and pixels using system display density, looks up resource ids by
 * reflection, detects tablets by smallest screen width, and maps Xamarin.Forms text alignment to
 * Android gravity flags.
 */
using System;

using Android.App;
using Android.Content;
using Android.Content.Res;
using Android.Database;
using Android.Graphics;
using Android.Provider;
using Android.Util;
using Android.Views;

using Xamarin.Forms;
using Application = Android.App.Application;
using TextAlignment = Xamarin.Forms.TextAlignment;

namespace FENLEDEX.Android.Common
{
    public static class UIUtils
    {

        public static int DpToPixels(double dp)
        {
            DisplayMetrics metrics = global::Android.Content.Res.Resources.System.DisplayMetrics;
            // Adding 0.5 before flooring rounds half up, e.g. 10 dp at density 2.625 gives
            // floor(26.75) = 26 pixels.
            return (int)System.Math.Floor(dp * metrics.Density + 0.5);
        }

        public static double PixelsToDp(int px)
        {
            var metrics = global::Android.Content.Res.Resources.System.DisplayMetrics;
            // No rounding is done, so the result can be fractional, e.g. 25 px at density 2.0 is
            // 12.5 dp.
            return px / metrics.Density;
        }

        // リソースIDの取り出し
        public static int GetResouceId<T>(string resourceName) where T : class
        {
            // An unknown name makes the null-conditional give null, and unboxing that null to int
            // throws NullReferenceException.
            int id = (int)typeof(T).GetField(resourceName)?.GetRawConstantValue();

            return id;
        }

        public static bool IsTablet()
        {
            // Smallest screen width does not change with rotation, so a device counts as a tablet
            // in both orientations only when its shorter side is at least 720 dp.
            return Application.Context.Resources.Configuration.SmallestScreenWidthDp >= 720;
        }

        /// <summary>
        /// Start and any unlisted value fall through to Left or Top, so (Center, End) gives
        /// CenterHorizontal | Bottom.
        /// </summary>
        public static GravityFlags ConvertAlignmentToGravity(this TextAlignment horizontalTextAlignment, TextAlignment verticalTextAlignment)
        {
            var result = GravityFlags.NoGravity;
            switch (horizontalTextAlignment)
            {
                case TextAlignment.Start:
                default:
                    result |= GravityFlags.Left;
                    break;
                case TextAlignment.Center:
                    result |= GravityFlags.CenterHorizontal;
                    break;
                case TextAlignment.End:
                    result |= GravityFlags.Right;
                    break;
            }
            switch (verticalTextAlignment)
            {
                case TextAlignment.Start:
                default:
                    result |= GravityFlags.Top;
                    break;
                case TextAlignment.Center:
                    result |= GravityFlags.CenterVertical;
                    break;
                case TextAlignment.End:
                    result |= GravityFlags.Bottom;
                    break;
            }
            return result;
        }
    }
}
