/*
 * Lets a scale handle resize its parent view proportionally. Down records the finger position and
 * the parent's size. Each Move converts the finger offset to dp, doubles it, rotates it into the
 * parent's own axes and publishes the result as ScaledSize on the handle; the parent is not
 * resized directly.
 */
using System;
using Android.Content;
using Android.Views;
using FENLEDEX.Android.Common;
using FENLEDEX.Views.Controls;
using FENLEDEX.Views.Controls.Decoration;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: Xamarin.Forms.Platform.Android.ExportRenderer(typeof(FENLEDEX.Views.Controls.Decoration.ScaleHandle), typeof(FENLEDEX.Android.Views.Controls.ScaleHandleRenderer))]

namespace FENLEDEX.Android.Views.Controls;

public class ScaleHandleRenderer : ImageRenderer
{
	private float _startX;

	private float _startY;

	private double _originalWidth;

	private double _originalHeight;

	public ScaleHandleRenderer(Context context)
		: base(context)
	{
	}

	protected override void OnElementChanged(ElementChangedEventArgs<Image> e)
	{
		base.OnElementChanged(e);
		base.Touch += OnTouch;
	}

	private void OnTouch(object sender, TouchEventArgs e)
	{
		if (!(base.Element is ScaleHandle scaleHandle) || !(base.Element?.Parent is Xamarin.Forms.View target))
		{
			return;
		}
		float rawX = e.Event.RawX;
		float rawY = e.Event.RawY;
		switch (e.Event.Action)
		{
		case MotionEventActions.Down:
			base.Parent.RequestDisallowInterceptTouchEvent(true);
			_startX = rawX;
			_startY = rawY;
			_originalWidth = target.Width;
			_originalHeight = target.Height;
			break;
		case MotionEventActions.Move:
		{
			scaleHandle.IsScaling = true;
			double deltaX = UIUtils.PixelsToDp((int)Math.Floor(rawX - _startX + 0.5)) * 2.0;
			double deltaY = UIUtils.PixelsToDp((int)Math.Floor(rawY - _startY + 0.5)) * 2.0;
			double radians = Math.PI * target.Rotation / 180.0;
			double sin = Math.Sin(radians);
			double cos = Math.Cos(radians);
			// This undoes the parent's rotation, so the offset is measured along the parent's
			// width and height.
			double rotatedDeltaX = deltaX * cos + deltaY * sin;
			double rotatedDeltaY = deltaX * (0.0 - sin) + deltaY * cos;
			// The larger of the two ratios drives both sides, which keeps the aspect ratio: an
			// original 100x50 with a rotated offset of (20, 0) gives max(1.2, 1.0) = 1.2, so
			// 120x60.
			double scale = Math.Max((_originalWidth + rotatedDeltaX) / _originalWidth, (_originalHeight + rotatedDeltaY) / _originalHeight);
			// A scale of zero or below is skipped, and the negated test also skips NaN.
			if (!(scale > 0.0))
			{
				break;
			}
			Size scaledSize = new Size
			{
				Width = _originalWidth * scale,
				Height = _originalHeight * scale
			};
			scaleHandle.ScaledSize = scaledSize;
			break;
		}
		case MotionEventActions.Up:
		case MotionEventActions.Cancel:
			base.Parent.RequestDisallowInterceptTouchEvent(false);
			scaleHandle.IsScaling = false;
			break;
		}
	}
}
