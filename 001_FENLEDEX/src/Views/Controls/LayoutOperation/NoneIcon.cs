/*
 * Draws a "none" placeholder icon: a gray rounded-rectangle outline crossed by a red diagonal
 * slash from top-left to bottom-right. The view converts its layout size to pixels and hands it to
 * the static renderer, and repaints whenever its size changes. Drawing errors are logged instead
 * of thrown.
 */
using System;
using SkiaSharp;
using SkiaSharp.Views.Forms;
using FENLEDEX.Common;
using Xamarin.Forms;

namespace FENLEDEX.Views.Controls.LayoutOperation
{
    public class NoneIcon : SKCanvasView
    {
        protected override void OnPaintSurface(SKPaintSurfaceEventArgs e)
        {
            base.OnPaintSurface(e);
            SKCanvas canvas = e.Surface.Canvas;

            // Layout units are scaled to canvas pixels, e.g. a width of 20 at scale 2 gives 40 px.
            double width = (double)Width * UIUtils.ScreenScale();
            double height = this.Height * UIUtils.ScreenScale();
            canvas.Clear();
            NoneIconRenderer.DrawNonIcon(canvas, (float)width, (float)height);
        }

        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);
            // Requests a repaint so a resized view does not keep its old drawing.
            base.InvalidateSurface();
        }
    }

    public static class NoneIconRenderer
    {
        private static SKColor FrameColor = new SKColor(163, 163, 163);
        private static SKColor SlashColor = new SKColor(238, 88, 88);


        public static void DrawNonIcon(SKCanvas canvas, float width, float height)
        {
            try
            {
                float FrameStrokeWidth = 1 * UIUtils.ScreenScale();
                // This value serves as both the corner radius and the inset of the slash ends.
                float y = 2 * UIUtils.ScreenScale();

                SKPaint paintFrame = new SKPaint
                {
                    Style = SKPaintStyle.Stroke,
                    Color = FrameColor,
                    StrokeWidth = FrameStrokeWidth,
                    IsAntialias = true
                };

                SKPaint paintSlash = new SKPaint
                {
                    Style = SKPaintStyle.Stroke,
                    Color = SlashColor,
                    StrokeWidth = FrameStrokeWidth,
                    IsAntialias = true
                };

                SKRect frame = SKRect.Create(width, height);
                SKSize cornerRadius = new SKSize(y, y);

                SKPoint from = new SKPoint(0, 0);
                SKPoint to = new SKPoint(width, height);

                // Insetting the ends keeps the slash inside the rounded corners: on a 40×40 px
                // canvas at scale 2, the slash runs from (4,4) to (36,36).
                from.Offset(y, y);
                to.Offset(-y, -y);

                // Shrinks the frame by one stroke width per side (at scale 2, a 40 px frame
                // becomes 2..38) so the edge-centered stroke is not clipped.
                frame.Inflate(-FrameStrokeWidth, -FrameStrokeWidth);

                canvas.DrawRoundRect(frame, cornerRadius, paintFrame);
                canvas.DrawLine(from, to, paintSlash);
            }
            catch (Exception e)
            {
                Library.Log.DebugLog.Error(null, e, "", "/Volumes/DATA/FENLEDEX3.1.1Build/FC1.0/SelphyPhotoLayout/FENLEDEX/Views/Controls/LayoutOperation/NoneIcon.cs", 110, "DrawNonIcon");
            }
        }
    }
}
