// Stand-in for Android.Provider: the media store's URIs, column names and thumbnails (over MediaIndex),
// and the settings the code reads: the device id (made once and kept in system/android_id) and the Wi-Fi
// settings panel's action.
using System;
using System.IO;
using Android.Content;
using Android.Graphics;

namespace Android.Provider
{
    public enum ThumbnailKind
    {
        MiniKind = 1,
        FullScreenKind = 2,
        MicroKind = 3,
    }

    public static class BaseColumns
    {
        public const string Id = "_id";
        public const string Count = "_count";
    }

    public sealed class MediaStore
    {
        private MediaStore()
        {
        }

        public const string VolumeExternal = "external";
        public const string VolumeExternalPrimary = "external_primary";

        public interface IMediaColumns
        {
            const string Data = "_data";
            const string DisplayName = "_display_name";
            const string MimeType = "mime_type";
            const string RelativePath = "relative_path";
            const string IsPending = "is_pending";
            const string VolumeName = "volume_name";
        }

        public static class MediaColumns
        {
            public const string Id = "_id";
            public const string Data = "_data";
            public const string DisplayName = "_display_name";
            public const string MimeType = "mime_type";
            public const string RelativePath = "relative_path";
            public const string IsPending = "is_pending";
            public const string VolumeName = "volume_name";
            public const string Width = "width";
            public const string Height = "height";
            public const string DateAdded = "date_added";
        }

        public sealed class Images
        {
            private Images()
            {
            }

            public static class ImageColumns
            {
                public const string Id = "_id";
                public const string Data = "_data";
                public const string DisplayName = "_display_name";
                public const string MimeType = "mime_type";
                public const string Width = "width";
                public const string Height = "height";
                public const string DateAdded = "date_added";
                public const string BucketDisplayName = "bucket_display_name";
                public const string RelativePath = "relative_path";
                public const string VolumeName = "volume_name";
            }

            public sealed class Media
            {
                private Media()
                {
                }

                public static Net.Uri ExternalContentUri => GetContentUri(VolumeExternal);

                public static Net.Uri GetContentUri(string volumeName) => Net.Uri.Parse("content://media/" + volumeName + "/images/media");

                public static class InterfaceConsts
                {
                    public const string Id = "_id";
                    public const string Data = "_data";
                    public const string DisplayName = "_display_name";
                    public const string MimeType = "mime_type";
                    public const string Width = "width";
                    public const string Height = "height";
                    public const string DateAdded = "date_added";
                    public const string BucketDisplayName = "bucket_display_name";
                }
            }

            public sealed class Thumbnails
            {
                private Thumbnails()
                {
                }

                /// <summary>The picture's thumbnail as stored (not turned upright): 512 on its long side
                /// (MINI) or a 96x96 crop (MICRO); null when the media has no picture.</summary>
                public static Bitmap GetThumbnail(ContentResolver cr, long origId, ThumbnailKind kind, BitmapFactory.Options options)
                {
                    // The ContentResolver argument is not used here; the picture's path comes
                    // straight from MediaIndex by id, whereas Android looks the thumbnail up
                    // through the given resolver.
                    var path = MediaIndex.PathOf(origId);
                    if (path == null)
                    {
                        return null;
                    }
                    return kind == ThumbnailKind.MicroKind
                        ? Content.Thumbnails.Make(path, 96, 96, true, false)
                        : Content.Thumbnails.Make(path, 512, 512, false, false);
                }
            }
        }
    }

    public sealed class Settings
    {
        private Settings()
        {
        }

        public sealed class Secure
        {
            private Secure()
            {
            }

            public const string AndroidId = "android_id";

            /// <summary>The setting's value; the device id is 16 hex digits made once per phone.</summary>
            public static string GetString(ContentResolver resolver, string name)
            {
                // Only android_id is answered in this stub, and every other name gives null,
                // whereas Android returns whatever is stored for that setting. The id is kept in
                // one file under StubHost.SystemDir, so every caller gets the same 16 lowercase
                // hex digits.
                if (name != AndroidId)
                {
                    return null;
                }
                var file = System.IO.Path.Combine(StubHost.SystemDir, "android_id");
                lock (typeof(Secure))
                {
                    if (!File.Exists(file))
                    {
                        var bytes = new byte[8];
                        System.Security.Cryptography.RandomNumberGenerator.Fill(bytes);
                        File.WriteAllText(file, Convert.ToHexString(bytes).ToLowerInvariant());
                    }
                    return File.ReadAllText(file).Trim();
                }
            }
        }

        public sealed class Panel
        {
            private Panel()
            {
            }

            public const string ActionWifi = "android.settings.panel.action.WIFI";
        }
    }
}
