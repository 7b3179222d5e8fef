/*
 * Registers a plain ViewRenderer for SkiaPaintView. It has only a constructor and never sets a
 * native control itself, so everything it does comes from the base ViewRenderer.
 */
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Android.Content;
using Android.Graphics;

using AGraphicsColor = Android.Graphics.Color;
using APoint = Android.Graphics.Point;

using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

using SkiaSharp;
using SkiaSharp.Views.Android;
using SkiaSharp.Views.Forms;

using FENLEDEX.Views.Controls;

[assembly: Xamarin.Forms.Platform.Android.ExportRenderer(typeof(FENLEDEX.Views.Controls.SkiaPaintView), typeof(FENLEDEX.Android.Views.Controls.SkiaPaintViewRenderer))]

namespace FENLEDEX.Android.Views.Controls
{
    public class SkiaPaintViewRenderer : ViewRenderer
    {
        public SkiaPaintViewRenderer(Context context) : base(context)
        {
        }
    }
}
