/*
 * Registers a renderer for FrameBoxView that intercepts every touch, so its children never receive
 * one, yet does not consume the touch itself, so the event passes back up to the parent.
 */
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Views;
using Android.Widget;
using FENLEDEX.Android.Common;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: Xamarin.Forms.Platform.Android.ExportRenderer(typeof(FENLEDEX.Views.Controls.FrameBoxView), typeof(FENLEDEX.Android.Views.Controls.FrameBoxViewRenderer))]

namespace FENLEDEX.Android.Views.Controls;

public class FrameBoxViewRenderer : ViewRenderer
{
	public FrameBoxViewRenderer(Context context)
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
