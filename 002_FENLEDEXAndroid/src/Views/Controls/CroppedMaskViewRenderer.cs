/*
 * Registers a renderer for CroppedMaskView that intercepts every touch, so its children never
 * receive one, yet does not consume the touch itself, so the event passes back up to the parent.
 */
using Android.Content;
using Android.Views;
using Android.OS;
using FENLEDEX.Android.Common;
using FENLEDEX.Android.Views.Controls;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: Xamarin.Forms.Platform.Android.ExportRenderer(typeof(FENLEDEX.Views.Controls.CroppedMaskView), typeof(FENLEDEX.Android.Views.Controls.CroppedMaskViewRenderer))]

namespace FENLEDEX.Android.Views.Controls;

public class CroppedMaskViewRenderer : ViewRenderer
{
	public CroppedMaskViewRenderer(Context context)
		: base(context)
	{
	}

	public override bool OnTouchEvent(MotionEvent e)
	{
		return false;
	}

	public override bool OnInterceptTouchEvent(MotionEvent ev)
	{
		return true;
	}
}
