/*
 * Drawing surface contract: it fills rectangles with a color, draws one image at many positions,
 * saves, and disposes. A creator builds one over a stream at a given size, with an optional
 * cancellation token.
 */
using System;
using System.Threading;
using System.Drawing;
using System.Collections.Generic;
using FENLEDEX.Library.Common;

namespace FENLEDEX.Library.Layout
{
    public interface ICanvas : IDisposable
    {
        void FillRect(IEnumerable<RectangleF> rectangles, Color color);
        void DrawImage(IEnumerable<DrawImagePos> positions, IBaseImage image);
        void Save();
    }

    public interface ICanvasCreator
    {
        ICanvas Create(System.IO.Stream stream, Size size, CancellationToken? cancelToken = null);
    }
}
