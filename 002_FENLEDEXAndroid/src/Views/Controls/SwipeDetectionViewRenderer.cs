/*
 * Watches horizontal finger movement on a SwipeDetectionView. When a gesture ends after moving far
 * enough sideways, it runs the view's LeftSwipeCommand or RightSwipeCommand. Three fields carry
 * the gesture between events: the scaled x at touch down, whether the threshold was crossed, and
 * the last direction seen. Detection happens in DispatchTouchEvent, before child views get the
 * events. Moves beyond the threshold, and the release after a swipe, are consumed rather than
 * passed on.
 */
using System;
using Android.Views;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: Xamarin.Forms.Platform.Android.ExportRenderer(typeof(FENLEDEX.Views.Controls.SwipeDetectionView), typeof(FENLEDEX.Android.Views.Controls.SwipeDetectionViewRenderer))]

namespace FENLEDEX.Android.Views.Controls
{
    public class SwipeDetectionViewRenderer : ViewRenderer
    {
        /// <summary>
        /// The threshold is in pixel coordinates divided by _screenScale. With a scale of 2, it
        /// equals 75 raw pixels.
        /// </summary>
        private static float MIN_DISTANCE = 37.5f;
        private float _downX;
        private bool _isSwiping;
        private SwipeDirection _direction;
        /// <summary>
        /// Raw x coordinates are divided by this value. A reported scale of 0 is replaced by 1 so
        /// the division stays defined.
        /// </summary>
        private float _screenScale;

        public SwipeDetectionViewRenderer(global::Android.Content.Context context) : base(context)
        {
            var viewConfiguration = ViewConfiguration.Get (context);
            _screenScale = FENLEDEX.Common.UIUtils.ScreenScale ();
            if (_screenScale.Equals (0f)) {
                _screenScale = 1.0f;
            }

            Touch += OnTouch;
        }

        ~SwipeDetectionViewRenderer () {
            Touch -= OnTouch;
        }

        public override bool OnTouchEvent (MotionEvent e)
        {
            return base.OnTouchEvent (e);
        }

        public override bool OnInterceptTouchEvent (MotionEvent ev)
        {
            return base.OnInterceptTouchEvent (ev);
        }

        public override bool DispatchTouchEvent(MotionEvent e)
        {
            var swipeView = Element as global::FENLEDEX.Views.Controls.SwipeDetectionView;
            switch (e.Action)
            {
                case MotionEventActions.Down:
                    // Each new touch clears the swipe flag. The previous direction remains but is
                    // read only after the flag is set again.
                    _downX = e.GetX () / _screenScale;
                    _isSwiping = false;
                    break;
                case MotionEventActions.Up:
                case MotionEventActions.Cancel:
                    // Both Up and Cancel end a gesture, so a cancelled swipe still runs its
                    // command. The command runs only if swiping is enabled and the threshold was
                    // crossed.
                    if (swipeView.IsSwipeEnabled && _isSwiping)
                    {
                        switch (_direction)
                        {
                            case SwipeDirection.Left:
                                if (swipeView?.LeftSwipeCommand?.CanExecute(null) == true)
                                {
                                    swipeView.LeftSwipeCommand.Execute(null);
                                }
                                break;
                            case SwipeDirection.Right:
                                if (swipeView?.RightSwipeCommand?.CanExecute(null) == true)
                                {
                                    swipeView.RightSwipeCommand.Execute(null);
                                }
                                break;
                        }

                        // Returning true keeps the release from reaching child views, so it is not
                        // also handled as a tap.
                        return true;
                    }
                    break;
                case MotionEventActions.Move:
                    if (swipeView.IsSwipeEnabled)
                    {
                        var curX = e.GetX () / _screenScale;
                        var screenScale = global::Android.Content.Res.Resources.System.DisplayMetrics.Density;
                        // Example with a scale of 2: a touch down at x=100 stores 50. A move to
                        // x=10 gives 5, a difference of −45. That exceeds 37.5, so the gesture
                        // becomes a left swipe.
                        if (Math.Abs (curX - _downX) > MIN_DISTANCE)
                        {
                            _isSwiping = true;
                            // The direction is re-evaluated on every move beyond the threshold, so
                            // the last such move before release decides which command runs.
                            if ((curX - _downX) < 0) {
                                _direction = SwipeDirection.Left;
                            } else {
                                _direction = SwipeDirection.Right;
                            }
                            return true;
                        }
                    }
                    break;
            }

            return base.DispatchTouchEvent(e);
        }

        private void OnTouch(object sender, global::Android.Views.View.TouchEventArgs args)
        {
        }
    }
}
