/*
 * Renders BaseDialog popups and forces a relayout whenever the window's visible display area
 * changes. A global-layout listener is attached while the view is in a window. On each layout pass
 * it compares the current visible frame with the one stored last time, and only a differing frame
 * triggers RequestLayout.
 */
using System;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Hardware;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Rg.Plugins.Popup.Droid.Renderers;

[assembly: Xamarin.Forms.Platform.Android.ExportRenderer(typeof(FENLEDEX.Views.CustomDialog.Base.BaseDialog), typeof(FENLEDEX.Android.Views.CustomDialog.BaseDialogRenderer))]

namespace FENLEDEX.Android.Views.CustomDialog
{
    [Preserve(AllMembers = true)]
    public class BaseDialogRenderer : PopupPageRenderer
    {
        private Rect _previousVisibleRect;

        public BaseDialogRenderer(Context context) : base(context)
        {
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }

        protected override void OnAttachedToWindow()
        {
            // Subscribing here and unsubscribing on detach keeps the listener active only while
            // the popup is on screen.
            ViewTreeObserver.GlobalLayout += OnViewTreeObserverGlobalLayout;
            base.OnAttachedToWindow();           
        }

        protected override void OnDetachedFromWindow()
        {
            ViewTreeObserver.GlobalLayout -= OnViewTreeObserverGlobalLayout;
            base.OnDetachedFromWindow();
        }

        /// <summary>
        /// 画面回転の時だけ、リクエストレイアウトを反映
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnViewTreeObserverGlobalLayout(object sender, EventArgs e)
        {
            // When Context is not a MainActivity, view is null and the rectangle stays as
            // constructed.
            var view = (Context as MainActivity)?.Window?.DecorView;
            var visibleRect = new Rect();
            view?.GetWindowVisibleDisplayFrame(visibleRect);

            // Rectangles are compared through their flattened strings. On the first pass the
            // stored one is null, so the comparison is unequal and a layout is always requested
            // once.
            if (_previousVisibleRect?.FlattenToString() != visibleRect.FlattenToString())
            {

                _previousVisibleRect = visibleRect;
                RequestLayout();
            }
        }
    }
}
