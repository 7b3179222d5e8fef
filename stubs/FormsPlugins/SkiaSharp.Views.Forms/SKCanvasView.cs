// Stand-in for SkiaSharp.Views.Forms.SKCanvasView (SkiaSharp.Views.Forms package): a view whose drawing
// is painted into a real SKSurface of its size in the screen's pixels (its units times the screen's density,
// Device.Info's pixel size over its scaled size; 1 without a screen). Painting is
// synchronous: InvalidateSurface and each new size paint at once on the calling thread. The surface is
// kept between paints, as the platform keeps its bitmap.
using System;
using Xamarin.Forms;

namespace SkiaSharp.Views.Forms
{
    public class SKCanvasView : View
    {
        private readonly object _surfaceLock = new object();
        private SKSurface _surface;
        private SKImageInfo _surfaceInfo;

        public event EventHandler<SKPaintSurfaceEventArgs> PaintSurface;

        /// <summary>The pixel size of the surface: Width by Height in pixels, rounded; empty before layout.</summary>
        public SKSize CanvasSize
        {
            get
            {
                var info = CanvasInfo();
                return new SKSize(info.Width, info.Height);
            }
        }

        public void InvalidateSurface()
        {
            var info = CanvasInfo();
            if (info.Width <= 0 || info.Height <= 0)
            {
                return;
            }
            lock (_surfaceLock)
            {
                if (_surface == null || _surfaceInfo.Width != info.Width || _surfaceInfo.Height != info.Height)
                {
                    _surface?.Dispose();
                    _surface = SKSurface.Create(info);
                    _surfaceInfo = info;
                }
                OnPaintSurface(new SKPaintSurfaceEventArgs(_surface, info));
                _surface.Canvas.Flush();
            }
        }

        protected virtual void OnPaintSurface(SKPaintSurfaceEventArgs e)
        {
            PaintSurface?.Invoke(this, e);
        }

        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);
            InvalidateSurface();
        }

        private SKImageInfo CanvasInfo()
        {
            double density = 1;
            try
            {
                density = Device.Info.PixelScreenSize.Width / Device.Info.ScaledScreenSize.Width;
            }
            catch (InvalidOperationException)
            {
                // no screen (Forms not started)
            }
            var width = Width > 0 ? (int)Math.Round(Width * density) : 0;
            var height = Height > 0 ? (int)Math.Round(Height * density) : 0;
            return new SKImageInfo(width, height, SKImageInfo.PlatformColorType, SKAlphaType.Premul);
        }
    }
}
