/*
 * Turns raw Android touch events on a TouchDetectionView into its commands: one for down, one for
 * up inside, and one shared by cancel and outside. The Touch handler is attached only if at least
 * one of the three commands is already set when an element is attached. Each event then reads the
 * current Element's command and parameter, so commands replaced later still run. A view whose
 * commands were all null at attach time gets no handler.
 */
using System;

using Android.Content;
using Android.Views;

using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: Xamarin.Forms.Platform.Android.ExportRenderer(typeof(FENLEDEX.Views.Controls.TouchDetectionView), typeof(FENLEDEX.Android.Views.Controls.TouchDetectionViewRenderer))]

namespace FENLEDEX.Android.Views.Controls
{
    public class TouchDetectionViewRenderer : ViewRenderer
    {
        public TouchDetectionViewRenderer(Context context) : base(context)
        {
        }

        ~ TouchDetectionViewRenderer()
        {
            UnregisterTouchCommand();
        }

        protected override void OnElementChanged(ElementChangedEventArgs<Xamarin.Forms.View> e)
        {
            base.OnElementChanged(e);
            // This renderer never sets Control, so the check passes whenever a non-null element is
            // attached.
            if (Control == null && Element != null)
            {
                var element = e.NewElement as global::FENLEDEX.Views.Controls.TouchDetectionView;
                if (element == null)
                {
                    return;
                }

                var downCommand = element.TouchDownCommand;
                var insideCommand = element.TouchUpInsideCommand;
                var outsideCommand = element.TouchUpOutsideCommand;
                if (downCommand != null || insideCommand != null || outsideCommand != null)
                {
                    RegisterTouchCommand(element);
                }
            }
        }

        #region private
        /// <summary>
        /// Repeats the null check so the handler is attached only when some command exists, even if
        /// a caller skips its own check.
        /// </summary>
        private void RegisterTouchCommand(global::FENLEDEX.Views.Controls.TouchDetectionView element)
        {
            var downCommand = element.TouchDownCommand;
            var insideCommand = element.TouchUpInsideCommand;
            var outsideCommand = element.TouchUpOutsideCommand;
            if (downCommand != null || insideCommand != null || outsideCommand != null)
            {
                Touch += OnTouch;
            }
        }

        private void UnregisterTouchCommand()
        {
            Touch -= OnTouch;
        }

        /// <summary>
        /// Up counts as inside without checking where the finger is. Cancel and Outside both count
        /// as outside. Move and any other action are ignored.
        /// </summary>
        private void OnTouch(object sender, TouchEventArgs args)
        {
            switch (args.Event.Action)
            {
                case MotionEventActions.Down:
                    TouchDown();
                    break;
                case MotionEventActions.Up:
                    TouchUpInside();
                    break;
                case MotionEventActions.Cancel:
                case MotionEventActions.Outside:
                    TouchUpOutside();
                    break;
            }
        }

        /// <summary>
        /// The command and its parameter are read when the touch happens. A null element or a null
        /// command means nothing runs.
        /// </summary>
        private void TouchDown()
        {
            var element = Element as global::FENLEDEX.Views.Controls.TouchDetectionView;
            element?.TouchDownCommand?.Execute(element?.TouchDownCommandParameter);
        }

        private void TouchUpInside()
        {
            var element = Element as global::FENLEDEX.Views.Controls.TouchDetectionView;
            element?.TouchUpInsideCommand?.Execute(element?.TouchUpInsideCommandParameter);
        }

        private void TouchUpOutside()
        {
            var element = Element as global::FENLEDEX.Views.Controls.TouchDetectionView;
            element?.TouchUpOutsideCommand?.Execute(element?.TouchUpOutsideCommandParameter);
        }
        #endregion
    }
}
