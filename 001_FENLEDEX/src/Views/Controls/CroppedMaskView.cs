/*
 * Paints a full-surface mask with a rectangular hole on a SkiaSharp canvas. Changes to CropRect or
 * MaskColor invalidate the surface, so PaintSurface redraws it. CropRect is in view units and is
 * scaled to pixels by the ratio of canvas width to view width.
 */
using SkiaSharp;
using SkiaSharp.Views.Forms;
using Xamarin.Forms;

namespace FENLEDEX.Views.Controls
{
    /// <summary>
    /// Covers the view with MaskColor except for CropRect (in view units), so only the cropped
    /// part of the picture beneath stays visible.
    /// </summary>
    public class CroppedMaskView : SKCanvasView
    {
        public static readonly BindableProperty CropRectProperty =
            BindableProperty.Create(nameof(CropRect), typeof(Rectangle), typeof(CroppedMaskView), Rectangle.Zero,
                propertyChanged: (bindable, oldValue, newValue) => ((CroppedMaskView)bindable).InvalidateSurface());

        public static readonly BindableProperty MaskColorProperty =
            BindableProperty.Create(nameof(MaskColor), typeof(Color), typeof(CroppedMaskView), Color.Black,
                propertyChanged: (bindable, oldValue, newValue) => ((CroppedMaskView)bindable).InvalidateSurface());

        public Rectangle CropRect
        {
            get { return (Rectangle)GetValue(CropRectProperty); }
            set { SetValue(CropRectProperty, value); }
        }

        public Color MaskColor
        {
            get { return (Color)GetValue(MaskColorProperty); }
            set { SetValue(MaskColorProperty, value); }
        }

        public CroppedMaskView()
        {
            PaintSurface += OnPaintSurface;
        }

        private void OnPaintSurface(object sender, SKPaintSurfaceEventArgs e)
        {
            var canvas = e.Surface.Canvas;
            // Clearing to transparent first removes the previous mask, so an old hole position
            // does not linger after CropRect moves.
            canvas.Clear(SKColors.Transparent);
            var clip = canvas.DeviceClipBounds;
            // Converts view units to device pixels. A 360-wide view on a 1080-pixel canvas gives
            // scale 3, so a crop Left of 10 lands at pixel 30. Before layout Width is not
            // positive, and the scale falls back to 1.
            float scale = Width > 0 ? (float)(clip.Width / Width) : 1f;
            // Xamarin colour channels run from 0 to 1 and are scaled to bytes for SkiaSharp, so R
            // 0.5 becomes 127 after truncation.
            var color = MaskColor;
            // Even-odd fill leaves the area covered by both rectangles unpainted, so the inner
            // crop rectangle becomes a transparent hole in the outer one.
            using (var path = new SKPath { FillType = SKPathFillType.EvenOdd })
            using (var paint = new SKPaint { Style = SKPaintStyle.Fill, Color = new SKColor((byte)(color.R * 255), (byte)(color.G * 255), (byte)(color.B * 255), (byte)(color.A * 255)) })
            {
                path.AddRect(SKRect.Create(clip.Width, clip.Height));
                path.AddRect(new SKRect((float)CropRect.Left * scale, (float)CropRect.Top * scale, (float)CropRect.Right * scale, (float)CropRect.Bottom * scale));
                canvas.DrawPath(path, paint);
            }
        }
    }
}
