/*
 * Turns touches on a rotation handle into rotation of the handle's parent Forms view. On Down it
 * finds the parent's on-screen center and the finger's starting angle around that center. On Move,
 * the change in angle is added to the starting rotation once it passes a half-degree threshold. On
 * Up, a touch that never rotated turns the target by 90 degrees instead. Parent interception is
 * disabled while the gesture lasts.
 */
using System;
using Android.Content;
using Android.Views;
using FENLEDEX.Android.Common;
using FENLEDEX.Views.Controls.Decoration;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: Xamarin.Forms.Platform.Android.ExportRenderer(typeof(FENLEDEX.Views.Controls.Decoration.RotationHandle), typeof(FENLEDEX.Android.Views.Controls.RotationHandleRenderer))]

namespace FENLEDEX.Android.Views.Controls;

public class RotationHandleRenderer : ImageRenderer
{
	private const double RotationThreshold = 0.5;

	private double _startDegree;

	private double _originalRotation;

	private Point _parentCenter;

	public RotationHandleRenderer(Context context)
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
		RotationHandle rotationHandle = base.Element as RotationHandle;
		Xamarin.Forms.View target = base.Element?.Parent as Xamarin.Forms.View;
		if (rotationHandle == null || target == null)
		{
			return;
		}
		float rawX = e.Event.RawX;
		float rawY = e.Event.RawY;
		switch (e.Event.Action)
		{
		case MotionEventActions.Down:
		{
			base.Parent.RequestDisallowInterceptTouchEvent(true);
			if (!(base.Parent is global::Android.Views.View view))
			{
				break;
			}
			int[] location = new int[2];
			view.GetLocationInWindow(location);
			_originalRotation = target.Rotation;
			double radians = Math.PI * _originalRotation / 180.0;
			double sin = Math.Sin(radians);
			double cos = Math.Cos(radians);
			// Location is the parent's top-left in the window; the half width and height vector,
			// rotated by the current angle, is added to it to give the center. At 0 degrees the
			// center is location plus (Width/2, Height/2); at 90 degrees x shifts by -Height/2 and
			// y by +Width/2.
			_parentCenter = new Point((double)location[0] + ((double)view.Width * cos + (double)view.Height * (0.0 - sin)) / 2.0, (double)location[1] + ((double)view.Width * sin + (double)view.Height * cos) / 2.0);
			_originalRotation = target.Rotation;
			_startDegree = GetAngle(_parentCenter, new Point(rawX, rawY));
			break;
		}
		case MotionEventActions.Move:
		{
			double angle = GetAngle(_parentCenter, new Point(rawX, rawY));
			double deltaDegree = angle - _startDegree;
			if (!rotationHandle.IsRotating && !(Math.Abs(deltaDegree) > RotationThreshold))
			{
				break;
			}
			rotationHandle.IsRotating = true;
			target.Rotation = (_originalRotation + deltaDegree) % 360.0;
			break;
		}
		case MotionEventActions.Up:
		case MotionEventActions.Cancel:
			base.Parent.RequestDisallowInterceptTouchEvent(false);
			if (!rotationHandle.IsRotating)
			{
				target.Rotation = (_originalRotation + 90.0) % 360.0;
			}
			rotationHandle.IsRotating = false;
			break;
		}
	}

	/// <summary>
	/// Returns the angle of p2 around p1 in degrees, normalized from the Atan2 range of (-π, π] to
	/// [0, 360). Because screen y points down, a point straight below p1 gives 90.
	/// </summary>
	private double GetAngle(Point p1, Point p2)
	{
		double dx = p2.X - p1.X;
		double radians = Math.Atan2(p2.Y - p1.Y, dx);
		if (radians < 0.0)
		{
			radians += Math.PI * 2.0;
		}
		return radians * 360.0 / (Math.PI * 2.0);
	}
}
