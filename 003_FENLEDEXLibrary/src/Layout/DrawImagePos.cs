/*
 * Pairs an affine transform with a clipping rectangle, both fixed at construction, to describe
 * where an image is drawn.
 */
using System.Drawing;
using FENLEDEX.Library.Common;

namespace FENLEDEX.Library.Layout
{
    public class DrawImagePos
    {
        public AffineMatrix Matrix { get; private set; }
        public RectangleF ClipRect { get; private set; }
        public DrawImagePos(AffineMatrix matrix, RectangleF clipRect)
        {
            Matrix = matrix;
            ClipRect = clipRect;
        }
    }
}
