/*
 * Shows one decoded picture file on a transparent Skia surface. Setting Source decodes the file at
 * once inside the property callback, and the bitmap stays in a field until the next Source change.
 * Painting only draws that cached bitmap scaled to the whole surface, without keeping its aspect
 * ratio.
 */
using System.IO;
using SkiaSharp;
using SkiaSharp.Views.Forms;
using Xamarin.Forms;

namespace FENLEDEX.Views.Controls.Decoration
{
    /// <summary>
    /// Draws the picture file named by Source stretched over the whole view. A missing or
    /// unreadable file draws nothing.
    /// </summary>
    public class SKBitmapView : SKCanvasView
    {
        public static readonly BindableProperty SourceProperty =
            BindableProperty.Create(nameof(Source), typeof(string), typeof(SKBitmapView), null,
                propertyChanged: (bindable, oldValue, newValue) => ((SKBitmapView)bindable).LoadBitmap((string)newValue));

        private SKBitmap _bitmap;

        public string Source
        {
            get { return (string)GetValue(SourceProperty); }
            set { SetValue(SourceProperty, value); }
        }

        public SKBitmapView()
        {
            PaintSurface += OnPaintSurface;
        }

        private void LoadBitmap(string path)
        {
            // The previous bitmap is disposed before it is replaced, even when the new path yields
            // nothing, so at most one decoded bitmap is held.
            _bitmap?.Dispose();
            _bitmap = (!string.IsNullOrEmpty(path) && File.Exists(path)) ? SKBitmap.Decode(path) : null;
            InvalidateSurface();
        }

        private void OnPaintSurface(object sender, SKPaintSurfaceEventArgs e)
        {
            var canvas = e.Surface.Canvas;
            canvas.Clear(SKColors.Transparent);
            if (_bitmap != null)
            {
                // The destination rectangle spans the surface in pixels, so a 400×300 bitmap on a
                // 200×200 surface is squeezed into a square.
                canvas.DrawBitmap(_bitmap, SKRect.Create(canvas.DeviceClipBounds.Width, canvas.DeviceClipBounds.Height));
            }
        }
    }
}
