/*
 * Paints a solid frame around and between photo rectangles on a Skia canvas. DrawCorner clips the
 * transformed canvas to the photos' bounding box plus an outer margin, cuts out each photo as a
 * rounded rectangle shrunk on its inner sides, then fills what remains with the color.
 */
namespace FENLEDEX.Views.Controls.Decoration
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using FENLEDEX.Library.Common;
    using SkiaSharp;
    using Xamarin.Forms;
    using DrawingColor = System.Drawing.Color;

    public static class CornerRenderer
    {
        private static readonly int BORDER_WIDTH = 8;

        public static void DrawCorner(
            SKCanvas canvas,
            float cornerRatio,
            IEnumerable<Rectangle> photoRects,
            DrawingColor color,
            AffineMatrix matrix,
            Size outerMarginSize = default)
        {
            var skPhotoRects = photoRects.Select(rect => CreateSKRect(rect)).ToList();

            var skMatrix = SKMatrix.CreateIdentity();
            skMatrix.Values = matrix.GetArray();
            canvas.SetMatrix(skMatrix);

            using (var path = new SKPath())
            {
                // Set clipped region
                var wholeRect = CreateWholeRect(skPhotoRects);
                wholeRect.Inflate(new SKSize((float)outerMarginSize.Width, (float)outerMarginSize.Height));
                path.AddRect(wholeRect, SKPathDirection.Clockwise);
                canvas.ClipPath(path, SKClipOperation.Intersect);
                
                foreach (var rect in CreateShrinkPhotoRects(skPhotoRects, BORDER_WIDTH))
                {
                    // The radius scales with the shorter side, so a 200 by 100 rectangle with
                    // cornerRatio 0.1 gets radius 10.
                    var rrect = new SKRoundRect(rect, Math.Min(rect.Width, rect.Height) * cornerRatio);
                    // The path still holds the bounding rectangle, so without this reset the
                    // difference clip would remove the whole frame.
                    path.Reset();
                    path.AddRoundRect(rrect, SKPathDirection.Clockwise);
                    canvas.ClipPath(path, SKClipOperation.Difference, true);
                }
            }
            
            using (var paint = new SKPaint())
            {
                paint.Style = SKPaintStyle.Fill;
                // The three-argument SKColor is opaque, so any alpha in the source color is
                // dropped.
                paint.Color = new SKColor(color.R, color.G, color.B);

                // DrawPaint fills the whole current clip, which is now only the frame area; the
                // matrix and clips stay on the canvas after return.
                canvas.DrawPaint(paint);
            }
        }

        private static SKRect CreateSKRect(Rectangle rect)
            => new SKRect((int)rect.X, (int)rect.Y, (int)(rect.X + rect.Width), (int)(rect.Y + rect.Height));

        private static List<SKRect> CreateShrinkPhotoRects(List<SKRect> rects, int borderWidth)
        {
            var newRects = new List<SKRect>();
            var wholeRect = CreateWholeRect(rects);

            foreach (var rect in rects)
            {
                var r = rect;
                // Only edges inside the bounding box move, so outer edges stay flush with it; with
                // width 8, two photos sharing x=100 end at 96 and start at 104, leaving an 8-unit
                // gap that gets painted.
                if (r.Left > wholeRect.Left) r.Left += (int)Math.Ceiling((double)(borderWidth / 2f));
                if (r.Top > wholeRect.Top) r.Top += (int)Math.Ceiling((double)(borderWidth / 2f));
                if (r.Right < wholeRect.Right) r.Right -= (int)Math.Floor((double)(borderWidth / 2f));
                if (r.Bottom < wholeRect.Bottom) r.Bottom -= (int)Math.Floor((double)(borderWidth / 2f));

                newRects.Add(r);
            }

            return newRects;
        }

        private static SKRect CreateWholeRect(List<SKRect> rects)
        {
            // An empty list yields a default, empty rectangle.
            if (rects.Count <= 0) return default;

            var retVal = rects[0];
            foreach (var rect in rects)
            {
                retVal.Union(rect);
            }

            return retVal;
        }
    }
}
