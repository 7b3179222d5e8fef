// Stand-in for the Android part of FFImageLoading: the image view it loads into, the enum of image
// sources, the placeholders, and Into(): the image is loaded through the Forms part's ImageService (or,
// for a compiled resource, from the app's drawables), decoded and down-sampled with BitmapFactory, and
// shown on the main thread; a placeholder shows while loading and when loading fails.
using System;
using System.IO;
using System.Threading.Tasks;
using Android;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Widget;
using FFImageLoading.Views;
using FFImageLoading.Work;

namespace FFImageLoading.Work
{
    public enum ImageSource
    {
        Filepath,
        Url,
        CompiledResource,
        ApplicationBundle,
        Stream,
        EmbeddedResource,
    }
}

namespace FFImageLoading.Views
{
    public class ImageViewAsync : ImageView
    {
        public ImageViewAsync(Context context) : base(context)
        {
        }
    }
}

namespace FFImageLoading
{
    public static class TaskParameterPlatformExtensions
    {
        public static TaskParameter LoadingPlaceholder(this TaskParameter parameters, string path, ImageSource source = ImageSource.Filepath)
        {
            parameters.LoadingPlaceholderPath = Placeholder(path, source);
            return parameters;
        }

        public static TaskParameter ErrorPlaceholder(this TaskParameter parameters, string path, ImageSource source = ImageSource.Filepath)
        {
            parameters.ErrorPlaceholderPath = Placeholder(path, source);
            return parameters;
        }

        /// <summary>Loads the image and shows it in the view (on the main thread).</summary>
        public static void Into(this TaskParameter parameters, ImageViewAsync imageView)
        {
            var loading = Decode(parameters.LoadingPlaceholderPath, null);
            if (loading != null)
            {
                Show(imageView, loading);
            }
            Task.Run(async () =>
            {
                Bitmap bitmap = null;
                try
                {
                    if (parameters.CompiledResourceName != null)
                    {
                        bitmap = Decode(CompiledResource(parameters.CompiledResourceName), parameters);
                        if (bitmap == null)
                        {
                            throw new FileNotFoundException("No drawable named " + parameters.CompiledResourceName);
                        }
                    }
                    else
                    {
                        var data = await ImageService.Instance.LoadDataAsync(parameters).ConfigureAwait(false);
                        if (data != null)
                        {
                            bitmap = Decode(new MemoryStream(data), parameters);
                        }
                    }
                }
                catch (Exception e)
                {
                    parameters.OnError?.Invoke(e);
                }
                Show(imageView, bitmap ?? Decode(parameters.ErrorPlaceholderPath, null));
            });
        }

        private static void Show(ImageViewAsync imageView, Bitmap bitmap)
        {
            imageView.Post(() => imageView.SetImageDrawable(bitmap == null ? null : new BitmapDrawable(bitmap)));
        }

        private static string Placeholder(string path, ImageSource source)
        {
            return source == ImageSource.CompiledResource ? CompiledResource(path) : path;
        }

        /// <summary>The file of a drawable of the app, by its name (an extension is ignored).</summary>
        private static string CompiledResource(string name)
        {
            var id = ResourceTable.GetId("drawable", System.IO.Path.GetFileNameWithoutExtension(name));
            return id == 0 ? null : ResourceTable.FindFile(id);
        }

        private static Bitmap Decode(string path, TaskParameter parameters)
        {
            if (path == null || !File.Exists(path))
            {
                return null;
            }
            using (var stream = File.OpenRead(path))
            {
                return Decode(stream, parameters);
            }
        }

        /// <summary>Decodes, down-sampled to the requested size (0 keeps the aspect ratio; no upscaling
        /// unless allowed).</summary>
        private static Bitmap Decode(Stream stream, TaskParameter parameters)
        {
            var bitmap = BitmapFactory.DecodeStream(stream, null, null);
            var size = parameters?.DownSampleSize;
            if (bitmap == null || size == null || (size.Item1 <= 0 && size.Item2 <= 0))
            {
                return bitmap;
            }
            var scale = size.Item1 > 0 && size.Item2 > 0
                ? Math.Min((float)size.Item1 / bitmap.Width, (float)size.Item2 / bitmap.Height)
                : size.Item1 > 0 ? (float)size.Item1 / bitmap.Width : (float)size.Item2 / bitmap.Height;
            if (scale >= 1 && parameters.AllowUpscale != true)
            {
                return bitmap;
            }
            var matrix = new Matrix();
            matrix.PostScale(scale, scale);
            var scaled = Bitmap.CreateBitmap(bitmap, 0, 0, bitmap.Width, bitmap.Height, matrix, true);
            if (scaled != bitmap)
            {
                bitmap.Dispose();
            }
            return scaled;
        }
    }
}

namespace FFImageLoading.Forms.Platform
{
    public class CachedImageRenderer
    {
        public static bool IsInitialized { get; private set; }

        /// <summary>Sets up cached images on Android (the Forms part does the loading here).</summary>
        public static void Init(bool? enableFastRenderer)
        {
            IsInitialized = true;
        }
    }
}
