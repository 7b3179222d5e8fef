/*
 * Draws three guide lines over a transparent canvas in device pixels: a horizontal line near the
 * top, one near the bottom and a full-height vertical line through the middle. Every bindable
 * property is made through Create, whose change callback invalidates the surface. Setting any rate
 * or colour therefore leads to a new PaintSurface pass that reads all values afresh.
 */
using SkiaSharp;
using SkiaSharp.Views.Forms;
using Xamarin.Forms;

namespace FENLEDEX.Views.Controls
{
    /// <summary>
    /// Guide lines for ID photo trimming: a top line (head top) at TopLineRate of the height, a
    /// bottom line (chin) at BottomLineRate above the bottom, and a vertical centre line. Line
    /// thickness and length are given as rates of the view width.
    /// </summary>
    public class PassportTrimmingGuideView : SKCanvasView
    {
        /// <summary>
        /// Stroke thickness as a share of the canvas width; with the 0.02 default, a canvas 400
        /// pixels wide gets 8-pixel lines.
        /// </summary>
        public static readonly BindableProperty LineStrokeWidthRateProperty = Create(nameof(LineStrokeWidthRate), typeof(float), 0.02f);
        /// <summary>
        /// Length of the two horizontal lines as a share of the width; the lines are centred, so
        /// 0.5 leaves a quarter of the width free on each side.
        /// </summary>
        public static readonly BindableProperty LineStrokeLengthRateProperty = Create(nameof(LineStrokeLengthRate), typeof(float), 0.5f);
        public static readonly BindableProperty TopLineColorProperty = Create(nameof(TopLineColor), typeof(Color), Color.White);
        /// <summary>
        /// With the 0 default the top line lies on the very top edge, where half of its stroke
        /// falls outside the canvas.
        /// </summary>
        public static readonly BindableProperty TopLineRateProperty = Create(nameof(TopLineRate), typeof(float), 0f);
        public static readonly BindableProperty BottomLineColorProperty = Create(nameof(BottomLineColor), typeof(Color), Color.White);
        /// <summary>
        /// Measured up from the bottom edge: 0 puts the line on the bottom edge, and 0.2 puts it at
        /// 80 percent of the height.
        /// </summary>
        public static readonly BindableProperty BottomLineRateProperty = Create(nameof(BottomLineRate), typeof(float), 0f);
        public static readonly BindableProperty CenterLineColorProperty = Create(nameof(CenterLineColor), typeof(Color), Color.White);

        public float LineStrokeWidthRate { get => (float)GetValue(LineStrokeWidthRateProperty); set => SetValue(LineStrokeWidthRateProperty, value); }
        public float LineStrokeLengthRate { get => (float)GetValue(LineStrokeLengthRateProperty); set => SetValue(LineStrokeLengthRateProperty, value); }
        public Color TopLineColor { get => (Color)GetValue(TopLineColorProperty); set => SetValue(TopLineColorProperty, value); }
        public float TopLineRate { get => (float)GetValue(TopLineRateProperty); set => SetValue(TopLineRateProperty, value); }
        public Color BottomLineColor { get => (Color)GetValue(BottomLineColorProperty); set => SetValue(BottomLineColorProperty, value); }
        public float BottomLineRate { get => (float)GetValue(BottomLineRateProperty); set => SetValue(BottomLineRateProperty, value); }
        public Color CenterLineColor { get => (Color)GetValue(CenterLineColorProperty); set => SetValue(CenterLineColorProperty, value); }

        public PassportTrimmingGuideView()
        {
            PaintSurface += OnPaintSurface;
        }

        private static BindableProperty Create(string name, System.Type type, object defaultValue)
        {
            return BindableProperty.Create(name, type, typeof(PassportTrimmingGuideView), defaultValue,
                propertyChanged: (bindable, oldValue, newValue) => ((PassportTrimmingGuideView)bindable).InvalidateSurface());
        }

        /// <summary>
        /// Forms colour channels are doubles from 0 to 1; each is scaled to 0..255 and truncated by
        /// the cast, so 0.5 becomes 127.
        /// </summary>
        private static SKColor ToSKColor(Color color)
        {
            return new SKColor((byte)(color.R * 255), (byte)(color.G * 255), (byte)(color.B * 255), (byte)(color.A * 255));
        }

        private void OnPaintSurface(object sender, SKPaintSurfaceEventArgs e)
        {
            var canvas = e.Surface.Canvas;
            canvas.Clear(SKColors.Transparent);
            // Sizes come from the device clip bounds, so all positions and the stroke are in
            // device pixels, not layout units.
            var clip = canvas.DeviceClipBounds;
            float width = clip.Width;
            float height = clip.Height;
            float stroke = width * LineStrokeWidthRate;
            float length = width * LineStrokeLengthRate;
            float left = (width - length) / 2;

            using (var paint = new SKPaint { IsAntialias = true, Style = SKPaintStyle.Stroke, StrokeWidth = stroke })
            {
                paint.Color = ToSKColor(TopLineColor);
                // Example: height 500 and TopLineRate 0.1 give y 50; with width 400 and length
                // rate 0.5 the line runs from x 100 to 300.
                float top = height * TopLineRate;
                canvas.DrawLine(left, top, left + length, top, paint);

                paint.Color = ToSKColor(BottomLineColor);
                float bottom = height * (1 - BottomLineRate);
                canvas.DrawLine(left, bottom, left + length, bottom, paint);

                paint.Color = ToSKColor(CenterLineColor);
                canvas.DrawLine(width / 2, 0, width / 2, height, paint);
            }
        }
    }
}
