// Stand-in for Android.Content.ContentResolver: the media provider's images table (see MediaIndex),
// files shared through the app's FileProvider, and file: URIs; streams and descriptors open the files
// behind them.
using System;
using System.IO;
using Android.Database;
using Android.Graphics;
using Android.OS;

namespace Android.Content
{
    public class ContentResolver : Java.Lang.Object
    {
        internal static ContentResolver Instance { get; } = new ContentResolver();

        internal ContentResolver()
        {
        }

        public ICursor Query(Net.Uri uri, string[] projection, string selection, string[] selectionArgs, string sortOrder)
        {
            return Query(uri, projection, selection, selectionArgs, sortOrder, null);
        }

        /// <summary>Rows of the images table, or the name and size of a shared file; null for a provider
        /// the phone does not have.</summary>
        public ICursor Query(Net.Uri uri, string[] projection, string selection, string[] selectionArgs, string sortOrder, CancellationSignal cancellationSignal)
        {
            cancellationSignal?.ThrowIfCanceled();
            if (MediaIndex.Parse(uri, out var volume, out var id))
            {
                return MediaIndex.Query(volume, id, projection, selection, selectionArgs, sortOrder, cancellationSignal);
            }
            var shared = AndroidX.Core.Content.FileProvider.PathOf(uri);
            if (shared != null && File.Exists(shared))
            {
                var all = new[] { "_display_name", "_size" };
                projection ??= all;
                // Any column other than these two comes back as null in this stub, while the
                // AndroidX FileProvider leaves such columns out of the cursor.
                var row = Array.ConvertAll(projection, c => c == "_display_name" ? (object)System.IO.Path.GetFileName(shared) : c == "_size" ? new FileInfo(shared).Length : null);
                return new RowCursor(projection, new System.Collections.Generic.List<object[]> { row });
            }
            return null;
        }

        private static string PathOf(Net.Uri uri)
        {
            if (uri == null)
            {
                throw new ArgumentNullException(nameof(uri));
            }
            if (uri.Scheme == "file")
            {
                return uri.Path;
            }
            if (MediaIndex.Parse(uri, out _, out var id) && id != null)
            {
                return MediaIndex.PathOf(id.Value);
            }
            return AndroidX.Core.Content.FileProvider.PathOf(uri);
        }

        public Stream OpenInputStream(Net.Uri uri)
        {
            var path = PathOf(uri);
            if (path == null || !File.Exists(path))
            {
                throw new Java.IO.FileNotFoundException("No content provider: " + uri);
            }
            return new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
        }

        public Stream OpenOutputStream(Net.Uri uri)
        {
            var path = PathOf(uri);
            if (path == null)
            {
                throw new Java.IO.FileNotFoundException("No content provider: " + uri);
            }
            return new FileStream(path, FileMode.Create, FileAccess.Write);
        }

        public ParcelFileDescriptor OpenFileDescriptor(Net.Uri uri, string mode)
        {
            var path = PathOf(uri);
            // The mode is only compared with "r" and is not passed on to the descriptor; Android
            // parses modes such as "w", "rw" or "wt" and opens the file with that access.
            if (path == null || (!File.Exists(path) && mode == "r"))
            {
                throw new Java.IO.FileNotFoundException("No content provider: " + uri);
            }
            return new ParcelFileDescriptor(path);
        }

        public Net.Uri Insert(Net.Uri url, ContentValues values)
        {
            if (MediaIndex.Parse(url, out var volume, out var id) && id == null)
            {
                return MediaIndex.Insert(volume, values);
            }
            // Android raises IllegalArgumentException, which .NET surfaces as
            // Java.Lang.IllegalArgumentException; this stub throws System.ArgumentException, so a
            // catch of the Java type misses it.
            throw new ArgumentException("Unknown URL " + url);
        }

        public int Update(Net.Uri uri, ContentValues values, string where, string[] selectionArgs)
        {
            if (MediaIndex.Parse(uri, out _, out var id) && id != null)
            {
                // The where and selectionArgs arguments are ignored here, while Android hands them
                // to the provider to narrow the rows it updates.
                return MediaIndex.Update(id.Value, values);
            }
            throw new ArgumentException("Unknown URL " + uri);
        }

        /// <summary>A picture of the media at most as large as size, turned upright (Android 10).</summary>
        public Bitmap LoadThumbnail(Net.Uri uri, Util.Size size, CancellationSignal signal)
        {
            signal?.ThrowIfCanceled();
            var path = PathOf(uri);
            if (path == null || !File.Exists(path))
            {
                throw new Java.IO.FileNotFoundException("No content provider: " + uri);
            }
            return Thumbnails.Make(path, size.Width, size.Height, false, true) ?? throw new Java.IO.IOException("Failed to create thumbnail for " + uri);
        }
    }

    /// <summary>Thumbnail making: decode subsampled, scale to fit (or crop to fill), optionally upright.</summary>
    internal static class Thumbnails
    {
        public static Bitmap Make(string path, int maxWidth, int maxHeight, bool crop, bool upright)
        {
            var bounds = new BitmapFactory.Options { InJustDecodeBounds = true };
            BitmapFactory.DecodeFile(path, bounds);
            if (bounds.OutWidth <= 0 || bounds.OutHeight <= 0)
            {
                return null;
            }
            var orientation = upright ? new Media.ExifInterface(path).GetAttributeInt("Orientation", 1) : 1;
            var swap = orientation >= 5 && orientation <= 8;
            var srcW = swap ? bounds.OutHeight : bounds.OutWidth;
            var srcH = swap ? bounds.OutWidth : bounds.OutHeight;
            var scale = crop ? Math.Max((float)maxWidth / srcW, (float)maxHeight / srcH) : Math.Min((float)maxWidth / srcW, (float)maxHeight / srcH);
            scale = Math.Min(scale, 1f);
            var sample = 1;
            while (sample * 2 * scale <= 1f)
            {
                sample *= 2;
            }
            var decoded = BitmapFactory.DecodeFile(path, new BitmapFactory.Options { InSampleSize = sample });
            if (decoded == null)
            {
                return null;
            }
            var matrix = new Matrix();
            matrix.PostScale(scale * bounds.OutWidth / decoded.Width, scale * bounds.OutHeight / decoded.Height);
            switch (orientation)
            {
                case 2: matrix.PostScale(-1, 1); break;
                case 3: matrix.PostRotate(180); break;
                case 4: matrix.PostScale(1, -1); break;
                case 5: matrix.PostRotate(90); matrix.PostScale(-1, 1); break;
                case 6: matrix.PostRotate(90); break;
                case 7: matrix.PostRotate(270); matrix.PostScale(-1, 1); break;
                case 8: matrix.PostRotate(270); break;
            }
            var scaled = Bitmap.CreateBitmap(decoded, 0, 0, decoded.Width, decoded.Height, matrix, true);
            if (scaled != decoded)
            {
                decoded.Dispose();
            }
            if (!crop)
            {
                return scaled;
            }
            var w = Math.Min(maxWidth, scaled.Width);
            var h = Math.Min(maxHeight, scaled.Height);
            var cropped = Bitmap.CreateBitmap(scaled, (scaled.Width - w) / 2, (scaled.Height - h) / 2, w, h, null, false);
            if (cropped != scaled)
            {
                scaled.Dispose();
            }
            return cropped;
        }
    }
}
