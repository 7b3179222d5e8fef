/*
 * Makes a selectable decoration view draggable. Touches reach OnTouch only when the view can drag
 * and, if it is bound to a BaseDecorationItem, that item is selected. Down schedules the start of
 * a drag, either at once or after a long press. Move shifts the view by a translation clamped to a
 * drag area and reports through EnterArea which DragDetectionArea the finger is over. Up or Cancel
 * ends the drag. The start point and starting translation are kept in fields between events.
 */
using System;
using System.ComponentModel;
using Android.Content;
using Android.Views;
using FENLEDEX.Android.Common;
using FENLEDEX.Models.Layout.DecorationItem.Base;
using FENLEDEX.Views.Controls.Decoration;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: Xamarin.Forms.Platform.Android.ExportRenderer(typeof(FENLEDEX.Views.Controls.Decoration.DraggableItemView), typeof(FENLEDEX.Android.Views.Controls.DraggableItemViewRenderer))]

namespace FENLEDEX.Android.Views.Controls;

public class DraggableItemViewRenderer : ViewRenderer
{
	/// <summary>
	/// Delay in milliseconds before a press starts a drag when IsLongTapMode is set.
	/// </summary>
	private const int LongTapTime = 700;

	private float _startX;

	private float _startY;

	private double _orgTransX;

	private double _orgTransY;

	private Action _action;

	public DraggableItemViewRenderer(Context context)
		: base(context)
	{
	}

	protected override void OnElementChanged(ElementChangedEventArgs<Xamarin.Forms.View> e)
	{
		base.OnElementChanged(e);
	}

	protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
	{
		base.OnElementPropertyChanged(sender, e);
	}

	public override bool OnTouchEvent(MotionEvent e)
	{
		if (!(base.Element is DraggableItemView draggableItemView) || !draggableItemView.CanSelect || e == null)
		{
			return false;
		}
		if (draggableItemView.CanDrag)
		{
			if (draggableItemView.BindingContext is BaseDecorationItem baseDecorationItem && !baseDecorationItem.IsSelect)
			{
				return base.OnTouchEvent(e);
			}
			OnTouch(this, e);
			return true;
		}
		return base.OnTouchEvent(e);
	}

	public override bool OnInterceptTouchEvent(MotionEvent ev)
	{
		// When the view is absent or cannot be selected, every touch is intercepted so its
		// children get none; otherwise a touch over a child that accepts input is left to that
		// child.
		if (!(base.Element is DraggableItemView draggableItemView) || !draggableItemView.CanSelect || ev == null)
		{
			return true;
		}
		if (IsMotionEventHitChildren(draggableItemView, ev))
		{
			return false;
		}
		return base.OnInterceptTouchEvent(ev);
	}

	/// <summary>
	/// The finger position is taken relative to this view and converted to dp, then tested against
	/// each non-transparent child's Bounds; the first hit ends the search.
	/// </summary>
	private bool IsMotionEventHitChildren(DraggableItemView element, MotionEvent ev)
	{
		bool result = false;
		if (ev == null)
		{
			return false;
		}
		foreach (Xamarin.Forms.View child in element.Children)
		{
			if (!child.InputTransparent)
			{
				double x = UIUtils.PixelsToDp((int)ev.GetX());
				double y = UIUtils.PixelsToDp((int)ev.GetY());
				result = child.Bounds.Contains(new Point(x, y));
				if (result)
				{
					break;
				}
			}
		}
		return result;
	}

	private void OnTouch(object sender, MotionEvent e)
	{
		if (!(base.Element is DraggableItemView draggableItemView))
		{
			return;
		}
		if (draggableItemView.CanDrag)
		{
			float rawX = e.RawX;
			float rawY = e.RawY;
			switch (e.Action)
			{
			case MotionEventActions.Down:
				_action = delegate
				{
					draggableItemView.IsDragging = true;
					_startX = rawX;
					_startY = rawY;
					_orgTransX = base.Element.TranslationX;
					_orgTransY = base.Element.TranslationY;
				};
				// Even with zero delay, the drag starts on a later pass of the message loop rather
				// than inside this Down event.
				base.PostDelayed(_action, draggableItemView.IsLongTapMode ? LongTapTime : 0);
				break;
			case MotionEventActions.Up:
			case MotionEventActions.Cancel:
				if (_action != null)
				{
					// Releasing before the long-press delay ends cancels the pending start, so no
					// drag begins.
					base.RemoveCallbacks(_action);
					_action = null;
				}
				draggableItemView.IsDragging = false;
				break;
			case MotionEventActions.Move:
				if (!draggableItemView.IsDragging)
				{
					break;
				}
				// The raw pixel offset is rounded half up before conversion, so 12.5 px becomes
				// 13.
				double deltaX = UIUtils.PixelsToDp((int)Math.Floor(rawX - _startX + 0.5));
				double deltaY = UIUtils.PixelsToDp((int)Math.Floor(rawY - _startY + 0.5));
				Xamarin.Forms.View parent = base.Element.Parent as Xamarin.Forms.View;
				double top = 0.0;
				double left = 0.0;
				double bottom = parent.Height;
				double right = parent.Width;
				Rectangle dragAreaRect = draggableItemView.DragAreaRect;
				// A non-zero DragAreaRect is centered on the parent and shifted by its X and Y. A
				// 300x200 parent with a 100x80 rect at (10, 0) gives left 110, top 60, right 210
				// and bottom 140.
				if (!dragAreaRect.Equals(Rectangle.Zero))
				{
					Point parentCenter = new Point(parent.Width / 2.0, parent.Height / 2.0);
					top = parentCenter.Y - dragAreaRect.Height / 2.0 + dragAreaRect.Y;
					left = parentCenter.X - dragAreaRect.Width / 2.0 + dragAreaRect.X;
					bottom = top + dragAreaRect.Height;
					right = left + dragAreaRect.Width;
				}
				Point center = base.Element.Bounds.Center;
				// The translation is clamped so the element's untranslated center plus the
				// translation stays inside the area. With center.X at 50 and the area above,
				// TranslationX is held between 60 and 160.
				double translationX = Math.Max(left - center.X, Math.Min(_orgTransX + deltaX, right - center.X));
				double translationY = Math.Max(top - center.Y, Math.Min(_orgTransY + deltaY, bottom - center.Y));
				base.Element.TranslationX = translationX;
				base.Element.TranslationY = translationY;
				if (draggableItemView.DragDetectionAreas == null)
				{
					break;
				}
				DetectionArea detectionArea = null;
				global::Android.Views.View parentView = base.Parent as global::Android.Views.View;
				if (parentView == null)
				{
					break;
				}
				global::Android.Graphics.Rect outRect = new global::Android.Graphics.Rect();
				parentView.GetGlobalVisibleRect(outRect);
				// Adding the parent view's visible on-screen origin puts the drag area's top-left
				// in screen dp, so the finger's raw screen position can be made relative to the
				// area.
				double areaLeft = left + UIUtils.PixelsToDp(outRect.Left);
				double areaTop = top + UIUtils.PixelsToDp(outRect.Top);
				double touchX = UIUtils.PixelsToDp((int)Math.Ceiling((double)rawX));
				double touchY = UIUtils.PixelsToDp((int)Math.Ceiling((double)rawY));
				double x = touchX - areaLeft;
				double y = touchY - areaTop;
				// The first area containing the finger wins; EnterArea becomes null when none
				// does.
				foreach (DetectionArea dragDetectionArea in draggableItemView.DragDetectionAreas)
				{
					Rectangle area = dragDetectionArea.Area;
					if (area.Contains(new Point(x, y)))
					{
						detectionArea = dragDetectionArea;
						break;
					}
				}
				draggableItemView.EnterArea = detectionArea;
				break;
			}
		}
	}
}
