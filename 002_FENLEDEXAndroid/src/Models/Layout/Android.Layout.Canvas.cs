/*
 * Draws filled rectangles and positioned images onto an in-memory Android bitmap of a fixed size,
 * then writes that bitmap as a JPEG to a caller-supplied stream. The constructor creates the
 * bitmap and the canvas wrapping it. FillRect and DrawImage paint into it, and Save encodes the
 * result. Every drawing method checks the cancellation token once per item. Dispose releases the
 * canvas and bitmap, after which all three public operations throw.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using FENLEDEX.Library.Layout;

namespace FENLEDEX.Android.Models.Layout
{
	public class Canvas : ICanvas, IDisposable
	{
		private System.Threading.CancellationToken _cancelToken;
		private System.IO.Stream _stream;
		private global::Android.Graphics.Bitmap _destination;
		private global::Android.Graphics.Canvas _canvas;
		private bool _disposed;

		public Canvas(System.IO.Stream stream, System.Drawing.Size size, System.Threading.CancellationToken? cancelToken = null)
		{
			// Without a token, CancellationToken.None is used, so the per-item cancellation checks
			// never fire.
			_cancelToken = cancelToken ?? System.Threading.CancellationToken.None;
			_stream = stream;
			_destination = global::FENLEDEX.Android.Common.ImageUtils.CreateBitmap(size.Width, size.Height, _cancelToken);
			_canvas = new global::Android.Graphics.Canvas(_destination);
		}

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}
		protected virtual void Dispose(bool disposing)
		{
			if (_disposed) return;

			_canvas?.Dispose();
			_canvas = null;
			_destination?.Dispose();
			_destination = null;
			// The stream is only dropped, not disposed, so the caller still owns and closes it.
			_stream = null;
			_disposed = true;
		}

		public void FillRect(IEnumerable<System.Drawing.RectangleF> rectangles, System.Drawing.Color color)
		{
			// Checked before _canvas, so a disposed instance reports ObjectDisposedException
			// rather than the null-canvas error.
			if (_disposed) throw new System.ObjectDisposedException("FillRect");
			if (_canvas == null) throw new System.IO.InvalidDataException("_canvas");
			// One RectF and one Paint are reused for every rectangle, since all rectangles share
			// the same color.
			using (global::Android.Graphics.RectF rect = new global::Android.Graphics.RectF())
			using (global::Android.Graphics.Paint paint = new global::Android.Graphics.Paint())
			{
				paint.SetARGB(color.A, color.R, color.G, color.B);

				foreach (var item in rectangles)
				{
					_cancelToken.ThrowIfCancellationRequested();

					rect.Set(item.Left, item.Top, item.Right, item.Bottom);
					_canvas.DrawRect(rect, paint);
				}
			}
		}
		public void DrawImage(IEnumerable<DrawImagePos> positions, Library.Common.IBaseImage image)
		{
			if (_disposed) throw new System.ObjectDisposedException("DrawImage");
			if (_canvas == null) throw new System.IO.InvalidDataException("_canvas");
			// The sample size is derived from the image's full dimensions and every position's
			// transform matrix, so the image is decoded once at a single resolution for all
			// placements.
			int sampleSize = global::FENLEDEX.Android.Common.ImageUtils.CalcNecessarySampleSize(image.Width, image.Height,
				positions.Select(pos =>
				{
					var mat = new global::Android.Graphics.Matrix();
					mat.SetValues(pos.Matrix.GetArray());
                    return Tuple.Create(System.Drawing.Size.Empty, mat);
                }), true);

			using (var paint = new global::Android.Graphics.Paint())
			using (var clsRect = new global::Android.Graphics.RectF())
			using (var baseMat = new global::Android.Graphics.Matrix())
			using (var opts = new global::Android.Graphics.BitmapFactory.Options { InSampleSize = sampleSize })
			using (var bmp = DecodeImage(image, opts, _cancelToken))
			{
				paint.FilterBitmap = true;
				paint.AntiAlias = true;

				foreach (var pos in positions)
				{
					_cancelToken.ThrowIfCancellationRequested();

					clsRect.Set(pos.ClipRect.Left, pos.ClipRect.Top, pos.ClipRect.Right, pos.ClipRect.Bottom);
					baseMat.SetValues(pos.Matrix.GetArray());
					// This rescales the decoded bitmap back to the image's nominal coordinate
					// space, so pos.Matrix applies in original pixels. For example, a
					// 4000-pixel-wide image decoded 1000 pixels wide gives a factor of 4.
					baseMat.PreScale((float)image.Width / bmp.Width, (float)image.Height / bmp.Height);

					// The clip is wrapped in a Save/RestoreToCount pair so one position's clip
					// does not carry over to the next. An empty clip rectangle means the drawing
					// is unclipped.
					var saveCount = _canvas.Save();
					if (!clsRect.IsEmpty)
					{
						_canvas.ClipRect(clsRect);
					}

					_canvas.DrawBitmap(bmp, baseMat, paint);
					_canvas.RestoreToCount(saveCount);
				}
			}
		}
		public void Save()
		{
			if (_disposed) throw new System.ObjectDisposedException("Save");
			if (_destination == null) throw new System.IO.InvalidDataException("_destination");
			if (_stream == null) throw new System.IO.InvalidDataException("_stream");
			_destination.Compress(global::Android.Graphics.Bitmap.CompressFormat.Jpeg, 100, _stream);
		}

		private global::Android.Graphics.Bitmap DecodeImage(Library.Common.IBaseImage image, global::Android.Graphics.BitmapFactory.Options options, System.Threading.CancellationToken cancelToken)
		{
			global::Android.Graphics.Bitmap resultBitmap = null;
			// A non-empty Path selects the file-descriptor decode, which is still keyed by Id.
			// Otherwise Id is treated as a resource string. When neither is set, the method
			// returns null.
			if (!string.IsNullOrEmpty(image?.Path))
			{
				resultBitmap = global::FENLEDEX.Android.Common.ImageUtils.DecodeFileDescriptor(image.Id, options, cancelToken);
			}
			else if (!string.IsNullOrEmpty(image?.Id))
			{
				resultBitmap = global::FENLEDEX.Android.Common.ImageUtils.DecodeResourceIdString(image.Id, options, cancelToken);
			}
			return resultBitmap;
		}
	}
}
