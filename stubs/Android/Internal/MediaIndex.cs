// Stand-in for the media provider's images table: every picture under shared storage
// (StubHost.DataRoot/sdcard, hidden folders and Android/data left out) is a row, read from the files on
// each query; an album is the folder a picture is in. Ids are stable (a hash of the path within shared
// storage). Rows inserted through the resolver stay hidden from queries while pending.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using Android.Content;
using Android.Database;
using Android.OS;
using SkiaSharp;

namespace Android
{
    internal static class MediaIndex
    {
        public const string Authority = "media";
        public const string PrimaryVolume = "external_primary";

        private static readonly HashSet<string> _pending = new HashSet<string>();

        private static readonly Dictionary<string, string> MimeTypes = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
        {
            [".jpg"] = "image/jpeg",
            [".jpeg"] = "image/jpeg",
            [".png"] = "image/png",
            [".gif"] = "image/gif",
            [".bmp"] = "image/bmp",
            [".webp"] = "image/webp",
            [".heic"] = "image/heic",
            [".heif"] = "image/heif",
        };

        /// <summary>Columns of the images table; relative_path, volume_name and is_pending exist from
        /// Android 10 on.</summary>
        private static string[] Columns
        {
            get
            {
                var columns = new List<string> { "_id", "_data", "_display_name", "_size", "mime_type", "width", "height", "date_added", "date_modified", "bucket_id", "bucket_display_name" };
                if (StubHost.SdkInt >= 29)
                {
                    columns.AddRange(new[] { "relative_path", "volume_name", "is_pending" });
                }
                return columns.ToArray();
            }
        }

        private static string Root => StubHost.ExternalStorageDir;

        public static string MimeTypeOf(string path) => MimeTypes.TryGetValue(Path.GetExtension(path), out var m) ? m : null;

        /// <summary>Stable id of a file: FNV-1a of its path within shared storage, kept positive.</summary>
        public static long IdOf(string path)
        {
            // Because the id comes from the path, a file that is moved or renamed gets a new id,
            // and a new file at an old path takes back the old id; MediaStore's _id is a row
            // number assigned at insert.
            var relative = Path.GetRelativePath(Root, path).Replace('\\', '/');
            ulong hash = 14695981039346656037;
            foreach (var b in Encoding.UTF8.GetBytes(relative))
            {
                hash ^= b;
                hash *= 1099511628211;
            }
            return (long)(hash % 9007199254740881UL) + 1;
        }

        private static IEnumerable<string> Files()
        {
            if (!Directory.Exists(Root))
            {
                yield break;
            }
            var pending = new Stack<string>();
            pending.Push(Root);
            while (pending.Count > 0)
            {
                var dir = pending.Pop();
                string[] files, dirs;
                try
                {
                    files = Directory.GetFiles(dir);
                    dirs = Directory.GetDirectories(dir);
                }
                catch (IOException)
                {
                    continue;
                }
                catch (UnauthorizedAccessException)
                {
                    continue;
                }
                foreach (var file in files.OrderBy(f => f, StringComparer.Ordinal))
                {
                    if (MimeTypeOf(file) != null && !Path.GetFileName(file).StartsWith("."))
                    {
                        yield return file;
                    }
                }
                foreach (var sub in dirs.OrderByDescending(d => d, StringComparer.Ordinal))
                {
                    var name = Path.GetFileName(sub);
                    var relative = Path.GetRelativePath(Root, sub).Replace('\\', '/');
                    if (name.StartsWith(".") || relative == "Android/data" || relative == "Android/obb" || File.Exists(Path.Combine(sub, ".nomedia")))
                    {
                        continue;
                    }
                    pending.Push(sub);
                }
            }
        }

        private static Dictionary<string, object> Row(string path)
        {
            var info = new FileInfo(path);
            int width = 0, height = 0;
            try
            {
                using (var codec = SKCodec.Create(path))
                {
                    if (codec != null)
                    {
                        width = codec.Info.Width;
                        height = codec.Info.Height;
                    }
                }
            }
            catch (IOException)
            {
            }
            var dir = Path.GetDirectoryName(path);
            var relativeDir = Path.GetRelativePath(Root, dir).Replace('\\', '/');
            var bucketPath = relativeDir == "." ? string.Empty : relativeDir;
            // Here date_added is the file's last write time, the same as date_modified, while in
            // MediaStore date_added is the time the row was added.
            var seconds = new DateTimeOffset(info.LastWriteTimeUtc).ToUnixTimeSeconds();
            return new Dictionary<string, object>
            {
                ["_id"] = IdOf(path),
                ["_data"] = path,
                ["_display_name"] = info.Name,
                ["_size"] = info.Exists ? info.Length : 0L,
                ["mime_type"] = MimeTypeOf(path),
                ["width"] = (long)width,
                ["height"] = (long)height,
                ["date_added"] = seconds,
                ["date_modified"] = seconds,
                ["bucket_id"] = (long)JavaHash(dir.ToLowerInvariant()),
                ["bucket_display_name"] = bucketPath.Length == 0 ? "sdcard" : Path.GetFileName(dir),
                ["relative_path"] = bucketPath.Length == 0 ? string.Empty : bucketPath + "/",
                ["volume_name"] = PrimaryVolume,
                ["is_pending"] = _pending.Contains(path) ? 1L : 0L,
            };
        }

        /// <summary>The volume and, for a single-row URI, the id of content://media/VOLUME/images/media[/ID];
        /// false for any other URI.</summary>
        public static bool Parse(Net.Uri uri, out string volume, out long? id)
        {
            volume = null;
            id = null;
            if (uri?.Scheme != "content" || uri.Authority != Authority)
            {
                return false;
            }
            var segments = uri.PathSegments;
            if (segments.Count < 3 || segments[1] != "images" || segments[2] != "media")
            {
                return false;
            }
            volume = segments[0];
            if (segments.Count > 3)
            {
                if (!long.TryParse(segments[3], NumberStyles.Integer, CultureInfo.InvariantCulture, out var n))
                {
                    return false;
                }
                id = n;
            }
            return true;
        }

        public static string PathOf(long id)
        {
            lock (_pending)
            {
                var pending = _pending.FirstOrDefault(p => IdOf(p) == id);
                if (pending != null)
                {
                    return pending;
                }
            }
            return Files().FirstOrDefault(f => IdOf(f) == id);
        }

        public static ICursor Query(string volume, long? id, string[] projection, string selection, string[] selectionArgs, string sortOrder, CancellationSignal signal)
        {
            var columns = Columns;
            projection ??= columns;
            var unknown = projection.FirstOrDefault(c => !columns.Contains(c));
            if (unknown != null)
            {
                throw new ArgumentException("no such column: " + unknown);
            }
            var test = Selection.Compile(selection, selectionArgs);
            var rows = new List<Dictionary<string, object>>();
            if (volume == "external" || volume == PrimaryVolume)
            {
                IEnumerable<string> files;
                if (id != null)
                {
                    var path = PathOf(id.Value);
                    files = path == null ? new string[0] : new[] { path };
                }
                else
                {
                    lock (_pending)
                    {
                        files = Files().Where(f => !_pending.Contains(f)).ToList();
                    }
                }
                foreach (var file in files)
                {
                    signal?.ThrowIfCanceled();
                    var row = Row(file);
                    if (test(c => columns.Contains(c) ? row[c] : throw new ArgumentException("no such column: " + c)))
                    {
                        rows.Add(row);
                    }
                }
            }
            var ordered = Selection.Order(rows, sortOrder, (r, c) => columns.Contains(c) ? r[c] : throw new ArgumentException("no such column: " + c));
            return new RowCursor(projection, ordered.Select(r => projection.Select(c => r[c]).ToArray()).ToList());
        }

        /// <summary>A new row for a file at relative_path/_display_name in shared storage.</summary>
        public static Net.Uri Insert(string volume, ContentValues values)
        {
            var name = values.GetAsString("_display_name") ?? throw new ArgumentException("_display_name is required");
            var relative = (values.GetAsString("relative_path") ?? "Pictures/").Trim('/');
            var dir = Path.Combine(Root, relative);
            Directory.CreateDirectory(dir);
            var path = Path.Combine(dir, name);
            if (MimeTypeOf(path) == null)
            {
                // Any MIME type other than image/png gets .jpg here, so image/webp with the name
                // "shot" gives shot.jpg; MediaStore picks the extension that matches the MIME
                // type.
                path += values.GetAsString("mime_type") == "image/png" ? ".png" : ".jpg";
            }
            // File.Create empties a file that already has this name, and the new row takes that
            // file's id; MediaStore instead makes the name unique, as in "shot (1).jpg".
            File.Create(path).Dispose();
            if (IsTrue(values.Get("is_pending")))
            {
                lock (_pending)
                {
                    _pending.Add(path);
                }
            }
            return Net.Uri.Parse("content://media/" + (volume == "external" ? PrimaryVolume : volume) + "/images/media/" + IdOf(path).ToString(CultureInfo.InvariantCulture));
        }

        public static int Update(long id, ContentValues values)
        {
            var path = PathOf(id);
            if (path == null)
            {
                return 0;
            }
            // Only is_pending is applied, and 1 is still returned; other values such as
            // _display_name or relative_path are ignored, whereas MediaStore renames or moves the
            // file for them.
            if (values.ContainsKey("is_pending"))
            {
                lock (_pending)
                {
                    if (IsTrue(values.Get("is_pending")))
                    {
                        _pending.Add(path);
                    }
                    else
                    {
                        _pending.Remove(path);
                    }
                }
            }
            return 1;
        }

        private static int JavaHash(string s)
        {
            var h = 0;
            foreach (var c in s)
            {
                h = unchecked(31 * h + c);
            }
            return h;
        }

        private static bool IsTrue(object v) => v is bool b ? b : v is int i ? i != 0 : v is long l && l != 0;
    }
}
