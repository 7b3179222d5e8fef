/*
 * Attaches shared touch and styling behaviour to Forms elements through attached properties. On
 * attach it wires touch commands for any element, then sets an Image's background drawable or a
 * Label's line limit; later property changes re-run only the matching update. Touch Down, Up and
 * Cancel/Outside run the TouchDown, TouchUpInside and TouchUpOutside commands with their
 * parameters. Image backgrounds come from a drawable resource name or a stream, with a separate
 * pair used while Hilighted is set.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Windows.Input;
using Android.Graphics.Drawables;
using Android.Text;
using Android.Views;
using Android.Widget;
using FENLEDEX.Android.Common;
using FENLEDEX.Library.Log;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;


[assembly: Xamarin.Forms.ExportEffect(typeof(FENLEDEX.Android.Views.Effects.ControlEffect), "Control")]

namespace FENLEDEX.Android.Views.Effects;

using Controls = FENLEDEX.Views.Effects.Controls;

public class ControlEffect : PlatformEffect
{
	/// <summary>
	/// Kept so the current handler can be unsubscribed before a new one is attached.
	/// </summary>
	private EventHandler<global::Android.Views.View.TouchEventArgs> touchHandler;

	/// <summary>
	/// Touch commands are set up for any element, while image backgrounds and label line limits are
	/// set only for Image and Label elements. Exceptions are logged rather than thrown.
	/// </summary>
	protected override void OnAttached()
	{
		try
		{
			if (base.Element == null)
			{
				return;
			}
			InitCommonStyle();
			if (base.Element is Image)
			{
				InitImageStyle();
			}
			else
			{
				if (!(base.Element is Label))
				{
					return;
				}
				InitLabelStyle();
			}
		}
		catch (Exception e)
		{
			DebugLog.Error(this, e);
		}
	}

	protected override void OnDetached()
	{
	}

	/// <summary>
	/// Every change re-checks the touch commands, then goes to the image or label handler, which
	/// ignores unrelated property names.
	/// </summary>
	protected override void OnElementPropertyChanged(PropertyChangedEventArgs args)
	{
		try
		{
			base.OnElementPropertyChanged(args);
			UpdateCommonStyle(args);
			if (base.Element is Image)
			{
				UpdateImageStyle(args);
			}
			else if (base.Element is Label)
			{
				UpdateLabelStyle(args);
			}
		}
		catch (Exception e)
		{
			DebugLog.Error(this, e);
		}
	}

	private void InitCommonStyle()
	{
		if (base.Control is global::Android.Views.View view)
		{
			UpdateTouchCommand(view);
		}
	}

	private void UpdateCommonStyle(PropertyChangedEventArgs args)
	{
		if (base.Control is global::Android.Views.View view && (args.PropertyName == Controls.TouchDownCommandProperty.PropertyName || args.PropertyName == Controls.TouchUpInsideCommandProperty.PropertyName || args.PropertyName == Controls.TouchUpOutsideCommandProperty.PropertyName))
		{
			UpdateTouchCommand(view);
		}
	}

	/// <summary>
	/// The commands are read here only to decide whether a handler is needed. The handler fetches
	/// them again at event time, so a changed parameter takes effect without resubscribing. With
	/// all three null, no handler stays attached.
	/// </summary>
	private void UpdateTouchCommand(global::Android.Views.View view)
	{
		ICommand touchDown = Controls.GetTouchDownCommand(base.Element);
		ICommand touchUpInside = Controls.GetTouchUpInsideCommand(base.Element);
		ICommand touchUpOutside = Controls.GetTouchUpOutsideCommand(base.Element);
		if (touchHandler != null)
		{
			view.Touch -= touchHandler;
			touchHandler = null;
		}
		if (touchDown != null || touchUpInside != null || touchUpOutside != null)
		{
			// The previous handler is removed before another is added, so the commands run once
			// per event.
			touchHandler = delegate(object _, global::Android.Views.View.TouchEventArgs args)
			{
				// Any Up counts as inside without checking the finger position. Cancel and Outside
				// go to the outside command, and other actions such as Move are ignored.
				switch (args.Event.Action)
				{
				case MotionEventActions.Down:
					TouchDown();
					break;
				case MotionEventActions.Up:
					TouchUpInside();
					break;
				default:
					if (args.Event.Action == MotionEventActions.Cancel || args.Event.Action == MotionEventActions.Outside)
					{
						TouchUpOutside();
					}
					break;
				}
			};
			view.Touch += touchHandler;
		}
	}

	private void TouchDown()
	{
		Controls.GetTouchDownCommand(base.Element)?.Execute(Controls.GetTouchDownCommandParameter(base.Element));
	}

	private void TouchUpInside()
	{
		Controls.GetTouchUpInsideCommand(base.Element)?.Execute(Controls.GetTouchUpInsideCommandParameter(base.Element));
	}

	private void TouchUpOutside()
	{
		Controls.GetTouchUpOutsideCommand(base.Element)?.Execute(Controls.GetTouchUpOutsideCommandParameter(base.Element));
	}

	private void InitImageStyle()
	{
		if (base.Control is ImageView imageView)
		{
			UpdateImageViewBackGround(imageView);
		}
	}

	private void UpdateImageStyle(PropertyChangedEventArgs args)
	{
		if (!(base.Control is ImageView imageView))
		{
			return;
		}
		// A change to any of the four image sources redraws the background; a Hilighted change
		// also updates the view's Selected flag first.
		if (args.PropertyName == Controls.BackGroundImageNameProperty.PropertyName || args.PropertyName == Controls.BackGroundImageStreamProperty.PropertyName || args.PropertyName == Controls.HilightBackGroundImageNameProperty.PropertyName || args.PropertyName == Controls.HighlightBackGroundImageStreamProperty.PropertyName)
		{
			UpdateImageViewBackGround(imageView);
		}
		else if (args.PropertyName == Controls.HilightedProperty.PropertyName)
		{
			UpdateImageViewHilighted(imageView);
			UpdateImageViewBackGround(imageView);
		}
		else if (args.PropertyName == "Height")
		{
			UpdateImageViewBackGround(imageView);
		}
	}

	private void UpdateImageViewHilighted(ImageView imageView)
	{
		bool hilighted = Controls.GetHilighted(base.Element);
		string hilightBackGroundImageName = Controls.GetHilightBackGroundImageName(base.Element);
		// Selected is set only when a highlight image name exists; a highlight given only as a
		// stream leaves it false.
		if (hilighted && hilightBackGroundImageName != null)
		{
			imageView.Selected = true;
		}
		else
		{
			imageView.Selected = false;
		}
	}

	/// <summary>
	/// Hilighted chooses between the highlight and normal sources. Within each pair, a non-empty
	/// resource name wins over a stream, and with neither the current background is kept.
	/// </summary>
	private void UpdateImageViewBackGround(ImageView imageView)
	{
		if (Controls.GetHilighted(base.Element))
		{
			string text = Controls.GetHilightBackGroundImageName(base.Element);
			if (!string.IsNullOrEmpty(text))
			{
				// The resource lookup uses the bare name, so "icons/star.png" becomes "star".
				text = Path.GetFileNameWithoutExtension(text);
				int resouceId = UIUtils.GetResouceId<Resource.Drawable>(text);
				Drawable drawable = OSUtils.CreateInstance().GetDrawable(resouceId);
				imageView.SetBackground(drawable);
			}
			else
			{
				Stream highlightBackGroundImageStream = Controls.GetHighlightBackGroundImageStream(base.Element);
				if (highlightBackGroundImageStream != null)
				{
					Drawable background = global::Android.Graphics.Drawables.Drawable.CreateFromStream(highlightBackGroundImageStream, (string)null);
					// Rewinding after decoding lets the same stream be read again when the
					// background is rebuilt, such as on a later Height change.
					highlightBackGroundImageStream.Position = 0L;
					imageView.SetBackground(background);
				}
			}
		}
		else
		{
			string text2 = Controls.GetBackGroundImageName(base.Element);
			if (!string.IsNullOrEmpty(text2))
			{
				text2 = Path.GetFileNameWithoutExtension(text2);
				int resouceId2 = UIUtils.GetResouceId<Resource.Drawable>(text2);
				Drawable drawable2 = OSUtils.CreateInstance().GetDrawable(resouceId2);
				imageView.SetBackground(drawable2);
			}
			else
			{
				Stream backGroundImageStream = Controls.GetBackGroundImageStream(base.Element);
				if (backGroundImageStream != null)
				{
					Drawable background2 = global::Android.Graphics.Drawables.Drawable.CreateFromStream(backGroundImageStream, (string)null);
					backGroundImageStream.Position = 0L;
					imageView.SetBackground(background2);
				}
			}
		}
	}

	private void InitLabelStyle()
	{
		if (base.Control is TextView label)
		{
			UpdateLabelMaxLines(label);
		}
	}

	private void UpdateLabelStyle(PropertyChangedEventArgs args)
	{
		if (!(base.Control is TextView label))
		{
			return;
		}
		if (args.PropertyName == Controls.LabelMaxLinesProperty.PropertyName)
		{
			UpdateLabelMaxLines(label);
		}
		else if (args.PropertyName == Controls.HilightedProperty.PropertyName)
		{
			UpdateLabelTextColor(label);
		}
	}

	private void UpdateLabelMaxLines(TextView label)
	{
		int labelMaxLines = Controls.GetLabelMaxLines(base.Element);
		// Text longer than the line limit is cut off with an ellipsis at the end.
		label.Ellipsize = TextUtils.TruncateAt.End;
		label.SetMaxLines(labelMaxLines);
	}

	private void UpdateLabelTextColor(TextView label)
	{
		// The highlighted color is read every time but used only when Hilighted is true; otherwise
		// LabelTextColor applies.
		bool hilighted = Controls.GetHilighted(base.Element);
		Color labelHilightedTextColor = Controls.GetLabelHilightedTextColor(base.Element);
		if (hilighted)
		{
			label.SetTextColor(labelHilightedTextColor.ToAndroid());
			return;
		}
		Color labelTextColor = Controls.GetLabelTextColor(base.Element);
		label.SetTextColor(labelTextColor.ToAndroid());
	}
}
