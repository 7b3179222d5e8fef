/*
 * Registers a renderer for NoShadowButton that adds nothing to ButtonRenderer. Its only override
 * just calls the base, so the element is drawn exactly as the standard Xamarin.Forms button
 * renderer draws it.
 */
using Android.Animation;
using Android.Graphics.Drawables;
using Android.Content.Res;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

using FENLEDEX.Android.Common;

[assembly: Xamarin.Forms.Platform.Android.ExportRenderer(typeof(FENLEDEX.Views.Controls.NoShadowButton), typeof(FENLEDEX.Android.Views.Controls.NoShadowButtonRenderer))]

namespace FENLEDEX.Android.Views.Controls
{
    public class NoShadowButtonRenderer : ButtonRenderer
    {
        public NoShadowButtonRenderer(global::Android.Content.Context context) : base(context)
        {
        }

        protected override void OnElementChanged(ElementChangedEventArgs<Button> e)
        {
            base.OnElementChanged(e);
        }
    }
}
