// Stand-in for Android.Media: the EXIF tags of a JPEG (read by ExifReader) and the media scanner (the
// media index reads shared storage on each query, so a scan only reports the file's content URI).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Threading.Tasks;
using Android.Content;

namespace Android.Media
{
    public class ExifInterface : Java.Lang.Object
    {
        private readonly Dictionary<string, string> _tags;

        public ExifInterface(string filename)
        {
            using (var stream = File.OpenRead(filename))
            {
                _tags = ExifReader.Read(stream);
            }
        }

        public ExifInterface(Java.IO.FileDescriptor fileDescriptor) : this(fileDescriptor.FilePath)
        {
        }

        public ExifInterface(Stream inputStream)
        {
            _tags = ExifReader.Read(inputStream);
        }

        public string GetAttribute(string tag) => _tags.TryGetValue(tag, out var v) ? v : null;

        public int GetAttributeInt(string tag, int defaultValue)
        {
            var v = GetAttribute(tag);
            return v != null && int.TryParse(v, NumberStyles.Integer, CultureInfo.InvariantCulture, out var i) ? i : defaultValue;
        }
    }

    public class MediaScannerConnection : Java.Lang.Object
    {
        public interface IOnScanCompletedListener
        {
            void OnScanCompleted(string path, Net.Uri uri);
        }

        /// <summary>
        /// The context and mimeTypes arguments are ignored and nothing is inserted into the media
        /// database; the URI comes from MediaIndex by path alone, while Android scans the file and
        /// uses a given mime type in place of one inferred from the extension.
        /// </summary>
        public static void ScanFile(Context context, string[] paths, string[] mimeTypes, IOnScanCompletedListener callback)
        {
            Task.Run(() =>
            {
                foreach (var path in paths)
                {
                    var uri = File.Exists(path) && MediaIndex.MimeTypeOf(path) != null
                        ? ContentUris.WithAppendedId(Provider.MediaStore.Images.Media.ExternalContentUri, MediaIndex.IdOf(path))
                        : null;
                    callback?.OnScanCompleted(path, uri);
                }
            });
        }
    }
}
