/*
 * Creates Canvas objects for the layout library, passing the stream, size and optional
 * cancellation token straight to the Canvas constructor.
 */
using System.Drawing;
using System.IO;
using System.Threading;
using FENLEDEX.Library.Layout;

namespace FENLEDEX.Android.Models.Layout
{
    /// <summary>
    /// キャンバスデータ生成
    /// </summary>
    public class CanvasCreator : ICanvasCreator
    {
        public ICanvas Create(Stream stream, Size size, CancellationToken? cancelToken = default)
        {
            return new Canvas(stream, size, cancelToken);
        }
    }
}
