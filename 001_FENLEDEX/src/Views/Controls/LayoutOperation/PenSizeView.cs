/*
 * Draws a pen-size preview on a transparent Skia surface: a filled black circle whose diameter is
 * PenSize view units converted to pixels. The circle can be softened with a blur mask, and an
 * orange ring is drawn near the edge while IsSelected is set. All three properties share Redraw,
 * so any change repaints.
 */
using SkiaSharp;
using SkiaSharp.Views.Forms;
using Xamarin.Forms;

namespace FENLEDEX.Views.Controls.LayoutOperation
{
    /// <summary>
    /// One pen-size choice: a dot as wide as the pen line (blurred for the blur pen), with a ring
    /// around it while it is the selected size.
    /// </summary>
    public class PenSizeView : SKCanvasView
    {
        public static readonly BindableProperty PenSizeProperty =
            BindableProperty.Create(nameof(PenSize), typeof(float), typeof(PenSizeView), 1f, propertyChanged: Redraw);

        public static readonly BindableProperty IsSelectedProperty =
            BindableProperty.Create(nameof(IsSelected), typeof(bool), typeof(PenSizeView), false, propertyChanged: Redraw);

        public static readonly BindableProperty IsBlurredProperty =
            BindableProperty.Create(nameof(IsBlurred), typeof(bool), typeof(PenSizeView), false, propertyChanged: Redraw);

        public float PenSize
        {
            get { return (float)GetValue(PenSizeProperty); }
            set { SetValue(PenSizeProperty, value); }
        }

        public bool IsSelected
        {
            get { return (bool)GetValue(IsSelectedProperty); }
            set { SetValue(IsSelectedProperty, value); }
        }

        public bool IsBlurred
        {
            get { return (bool)GetValue(IsBlurredProperty); }
            set { SetValue(IsBlurredProperty, value); }
        }

        public PenSizeView()
        {
            PaintSurface += OnPaintSurface;
        }

        private static void Redraw(BindableObject bindable, object oldValue, object newValue)
        {
            ((PenSizeView)bindable).InvalidateSurface();
        }

        private void OnPaintSurface(object sender, SKPaintSurfaceEventArgs e)
        {
            var canvas = e.Surface.Canvas;
            canvas.Clear(SKColors.Transparent);
            var clip = canvas.DeviceClipBounds;
            // Width can be 0 before layout; falling back to 1 avoids dividing by zero and draws at
            // one pixel per unit.
            float pixelScale = Width > 0 ? (float)(clip.Width / Width) : 1f;
            // PenSize is treated as a diameter with a floor of 1, so 0 or a negative value still
            // shows a dot. Example: PenSize 12 with pixelScale 3 gives a radius of 18 px.
            float radius = System.Math.Max(PenSize, 1f) * pixelScale / 2;
            // Caps the dot at half the shorter side, so it never exceeds the surface; a 40×30 px
            // surface caps it at 15.
            float maxRadius = System.Math.Min(clip.Width, clip.Height) / 2f;

            using (var paint = new SKPaint { IsAntialias = true, Color = SKColors.Black, Style = SKPaintStyle.Fill })
            {
                if (IsBlurred)
                {
                    // The blur sigma is half the radius, so the soft edge grows with the pen size.
                    paint.MaskFilter = SKMaskFilter.CreateBlur(SKBlurStyle.Normal, radius / 2);
                }
                canvas.DrawCircle(clip.MidX, clip.MidY, System.Math.Min(radius, maxRadius), paint);
            }
            if (IsSelected)
            {
                using (var ring = new SKPaint { IsAntialias = true, Color = new SKColor(0xF2, 0x93, 0x3C), Style = SKPaintStyle.Stroke, StrokeWidth = 2 * pixelScale })
                {
                    // The ring is inset by one stroke width, and the stroke is centred on that
                    // circle. Example: a 60 px surface at pixelScale 3 has a 6 px stroke, so the
                    // ring runs from 21 to 27 px and leaves 3 px to the edge.
                    canvas.DrawCircle(clip.MidX, clip.MidY, maxRadius - ring.StrokeWidth, ring);
                }
            }
        }
    }
}
