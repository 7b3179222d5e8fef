/*
 * Paints a CornerItem's corner masks onto a transparent Skia surface. Binding Item moves the
 * PropertyChanged subscription from the old item to the new one, so a change to the bound item or
 * to CornerMargin invalidates the surface. The paint handler then maps the item's DrawRect into
 * device pixels inside the margins and passes that matrix to CornerRenderer.DrawCorner.
 */
using System.ComponentModel;
using FENLEDEX.Library.Common;
using FENLEDEX.Models.Layout.DecorationItem;
using SkiaSharp;
using SkiaSharp.Views.Forms;
using Xamarin.Forms;

namespace FENLEDEX.Views.Controls.Decoration
{
    /// <summary>
    /// Draws the rounded photo corners of a CornerItem over the preview. Item coordinates
    /// (DrawRect) are fitted into the view inside CornerMargin; the view redraws when the item or
    /// any of its properties change.
    /// </summary>
    public class CornerDrawView : SKCanvasView
    {
        public static readonly BindableProperty ItemProperty =
            BindableProperty.Create(nameof(Item), typeof(CornerItem), typeof(CornerDrawView), null,
                propertyChanged: (bindable, oldValue, newValue) => ((CornerDrawView)bindable).OnItemChanged((CornerItem)oldValue, (CornerItem)newValue));

        public static readonly BindableProperty CornerMarginProperty =
            BindableProperty.Create(nameof(CornerMargin), typeof(Thickness), typeof(CornerDrawView), default(Thickness),
                propertyChanged: (bindable, oldValue, newValue) => ((CornerDrawView)bindable).InvalidateSurface());

        public CornerItem Item
        {
            get { return (CornerItem)GetValue(ItemProperty); }
            set { SetValue(ItemProperty, value); }
        }

        public Thickness CornerMargin
        {
            get { return (Thickness)GetValue(CornerMarginProperty); }
            set { SetValue(CornerMarginProperty, value); }
        }

        public CornerDrawView()
        {
            PaintSurface += OnPaintSurface;
        }

        /// <summary>
        /// Unsubscribing from the old item before subscribing to the new one stops a replaced item
        /// from triggering redraws of this view. Either argument may be null.
        /// </summary>
        private void OnItemChanged(CornerItem oldItem, CornerItem newItem)
        {
            if (oldItem != null)
            {
                oldItem.PropertyChanged -= OnItemPropertyChanged;
            }
            if (newItem != null)
            {
                newItem.PropertyChanged += OnItemPropertyChanged;
            }
            InvalidateSurface();
        }

        private void OnItemPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            InvalidateSurface();
        }

        private void OnPaintSurface(object sender, SKPaintSurfaceEventArgs e)
        {
            var canvas = e.Surface.Canvas;
            canvas.Clear(SKColors.Transparent);

            var item = Item;
            // A positive DrawRect width and view Width also keep the scale and pixelScale
            // divisions below from dividing by zero.
            if (item == null || item.CornerRadiusRatio <= 0 || item.PhotoRects == null || item.DrawRect.Width <= 0 || item.DrawRect.Height <= 0 || Width <= 0)
            {
                return;
            }

            // Pixels per view unit, then the item rectangle fitted inside the margins.
            var bounds = canvas.DeviceClipBounds;
            // DeviceClipBounds is in surface pixels while Width is in view units, so a 300 px
            // surface on a 100-unit view gives 3 pixels per unit.
            float pixelScale = (float)(bounds.Width / Width);
            var margin = CornerMargin;
            float innerWidth = (float)(Width - margin.Left - margin.Right) * pixelScale;
            // Only the width sets the scale, and height uses the same factor, so the item keeps
            // its aspect ratio. Example: a 100-unit view with 10-unit side margins and pixelScale
            // 3 gives innerWidth 240 px; a DrawRect 1200 wide then gives scale 0.2.
            float scale = innerWidth / (float)item.DrawRect.Width;

            // The order matters: move the DrawRect origin to zero, scale into pixels, then shift
            // by the left and top margins in pixels. In the example with 10-unit margins, the item
            // point (X+100, Y+50) lands at (50, 40).
            var matrix = new AffineMatrix();
            matrix.PostTranslate(-(float)item.DrawRect.X, -(float)item.DrawRect.Y);
            matrix.PostScale(scale, scale);
            matrix.PostTranslate((float)margin.Left * pixelScale, (float)margin.Top * pixelScale);

            // Converts the margins back into item units by dividing by scale, so 10 units × 3 /
            // 0.2 gives 150 item units.
            var outerMargin = new Size(margin.Left * pixelScale / scale, margin.Top * pixelScale / scale);
            // Save and Restore undo any matrix or clip change that the renderer leaves on the
            // canvas.
            canvas.Save();
            CornerRenderer.DrawCorner(canvas, item.CornerRadiusRatio, item.PhotoRects, item.MaskColor, matrix, outerMargin);
            canvas.Restore();
        }
    }
}
