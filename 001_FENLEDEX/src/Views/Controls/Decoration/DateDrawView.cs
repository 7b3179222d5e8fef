/*
 * Renders one line of date text onto a transparent Skia surface. Every bindable property shares
 * the static Redraw callback, so any change invalidates the surface and painting recomputes
 * everything from the current values. Painting scales DateBounds from BaseSize units to pixels on
 * each axis separately. It then sizes the font from the shorter side of that rectangle and places
 * the text's left edge and baseline by the two LayoutOptions.
 */
using SkiaSharp;
using SkiaSharp.Views.Forms;
using Xamarin.Forms;

namespace FENLEDEX.Views.Controls.Decoration
{
    /// <summary>
    /// Draws the date text of a date decoration. DateBounds is given in BaseSize units and is
    /// scaled to the view; the text, as high as the printed glyphs (DateRenderer), is aligned in it
    /// by the horizontal and vertical positions.
    /// Nothing is drawn while IsInvalid is true.
    /// </summary>
    public class DateDrawView : SKCanvasView
    {
        public static readonly BindableProperty DateTextProperty =
            BindableProperty.Create(nameof(DateText), typeof(string), typeof(DateDrawView), null, propertyChanged: Redraw);

        public static readonly BindableProperty HorizontalDatePositionProperty =
            BindableProperty.Create(nameof(HorizontalDatePosition), typeof(LayoutOptions), typeof(DateDrawView), LayoutOptions.End, propertyChanged: Redraw);

        public static readonly BindableProperty VerticalDatePositionProperty =
            BindableProperty.Create(nameof(VerticalDatePosition), typeof(LayoutOptions), typeof(DateDrawView), LayoutOptions.End, propertyChanged: Redraw);

        public static readonly BindableProperty BaseSizeProperty =
            BindableProperty.Create(nameof(BaseSize), typeof(Size), typeof(DateDrawView), Size.Zero, propertyChanged: Redraw);

        public static readonly BindableProperty DateBoundsProperty =
            BindableProperty.Create(nameof(DateBounds), typeof(Rectangle), typeof(DateDrawView), Rectangle.Zero, propertyChanged: Redraw);

        public static readonly BindableProperty IsInvalidProperty =
            BindableProperty.Create(nameof(IsInvalid), typeof(bool), typeof(DateDrawView), false, propertyChanged: Redraw);

        public string DateText
        {
            get { return (string)GetValue(DateTextProperty); }
            set { SetValue(DateTextProperty, value); }
        }

        public LayoutOptions HorizontalDatePosition
        {
            get { return (LayoutOptions)GetValue(HorizontalDatePositionProperty); }
            set { SetValue(HorizontalDatePositionProperty, value); }
        }

        public LayoutOptions VerticalDatePosition
        {
            get { return (LayoutOptions)GetValue(VerticalDatePositionProperty); }
            set { SetValue(VerticalDatePositionProperty, value); }
        }

        public Size BaseSize
        {
            get { return (Size)GetValue(BaseSizeProperty); }
            set { SetValue(BaseSizeProperty, value); }
        }

        public Rectangle DateBounds
        {
            get { return (Rectangle)GetValue(DateBoundsProperty); }
            set { SetValue(DateBoundsProperty, value); }
        }

        public bool IsInvalid
        {
            get { return (bool)GetValue(IsInvalidProperty); }
            set { SetValue(IsInvalidProperty, value); }
        }

        public DateDrawView()
        {
            PaintSurface += OnPaintSurface;
        }

        private static void Redraw(BindableObject bindable, object oldValue, object newValue)
        {
            ((DateDrawView)bindable).InvalidateSurface();
        }

        private void OnPaintSurface(object sender, SKPaintSurfaceEventArgs e)
        {
            var canvas = e.Surface.Canvas;
            canvas.Clear(SKColors.Transparent);
            // BaseSize must be positive on both axes because the scale factors divide by it. When
            // any check fails, the surface stays cleared.
            if (IsInvalid || string.IsNullOrEmpty(DateText) || BaseSize.Width <= 0 || BaseSize.Height <= 0)
            {
                return;
            }

            var clip = canvas.DeviceClipBounds;
            // X and Y scale independently, so a BaseSize with a different aspect from the surface
            // stretches the rectangle. Example: a 600×400 clip with BaseSize 300×200 gives 2 on
            // both axes, and DateBounds (200,150,80,30) becomes pixels 400..560 by 300..360.
            float scaleX = (float)(clip.Width / BaseSize.Width);
            float scaleY = (float)(clip.Height / BaseSize.Height);
            var rect = new SKRect(
                (float)DateBounds.Left * scaleX, (float)DateBounds.Top * scaleY,
                (float)DateBounds.Right * scaleX, (float)DateBounds.Bottom * scaleY);
            // Stops on zero or inverted height, which leaves no usable text size; width is not
            // checked here.
            if (rect.Height <= 0)
            {
                return;
            }

            // Text size is the shorter side times GlyphHeightRatio, so a rectangle 160 wide and 60
            // high gets 60 × that ratio. The colour is fixed here, not bound.
            using (var paint = new SKPaint { IsAntialias = true, Color = new SKColor(0xFF, 0x8C, 0x1A), TextSize = System.Math.Min(rect.Width, rect.Height) * FENLEDEX.Models.Layout.DateRenderer.GlyphHeightRatio })
            {
                float textWidth = paint.MeasureText(DateText);
                // Start and Fill both keep the left edge; only End and Center move the text.
                float x = rect.Left;
                if (HorizontalDatePosition.Alignment == LayoutAlignment.End)
                {
                    // Right alignment uses the measured advance width, so text wider than the
                    // rectangle starts left of rect.Left.
                    x = rect.Right - textWidth;
                }
                else if (HorizontalDatePosition.Alignment == LayoutAlignment.Center)
                {
                    x = rect.MidX - textWidth / 2;
                }
                var metrics = paint.FontMetrics;
                // In Skia, Ascent is negative and Descent is positive relative to the baseline.
                // The default End puts the descent line on the bottom edge, and Start puts the
                // ascent line on the top edge (Top − Ascent moves the baseline down).
                float y = rect.Bottom - metrics.Descent;
                if (VerticalDatePosition.Alignment == LayoutAlignment.Start)
                {
                    y = rect.Top - metrics.Ascent;
                }
                else if (VerticalDatePosition.Alignment == LayoutAlignment.Center)
                {
                    // Example: with Ascent −40 and Descent 10, the glyph box centre is 15 above
                    // the baseline, so the baseline goes to MidY + 15.
                    y = rect.MidY - (metrics.Ascent + metrics.Descent) / 2;
                }
                canvas.DrawText(DateText, x, y, paint);
            }
        }
    }
}
