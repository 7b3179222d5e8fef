// Stand-in for FFImageLoading.Forms.CachedImage (FFImageLoading.Forms package): a view that loads its
// Xamarin.Forms ImageSource through the ImageService cache and reports the outcome.
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using FFImageLoading.Cache;
using Xamarin.Forms;

namespace FFImageLoading.Forms
{
    public class CachedImage : View
    {
        public static readonly BindableProperty SourceProperty =
            BindableProperty.Create(nameof(Source), typeof(ImageSource), typeof(CachedImage), null,
                propertyChanged: (bindable, oldValue, newValue) => ((CachedImage)bindable).Reload());

        public static readonly BindableProperty AspectProperty =
            BindableProperty.Create(nameof(Aspect), typeof(Aspect), typeof(CachedImage), Aspect.AspectFit);

        public static readonly BindableProperty SuccessCommandProperty =
            BindableProperty.Create(nameof(SuccessCommand), typeof(ICommand), typeof(CachedImage));

        private static readonly BindablePropertyKey IsLoadingPropertyKey =
            BindableProperty.CreateReadOnly(nameof(IsLoading), typeof(bool), typeof(CachedImage), false);

        public static readonly BindableProperty IsLoadingProperty = IsLoadingPropertyKey.BindableProperty;

        private CancellationTokenSource _loading;

        public event EventHandler<CachedImageEvents.SuccessEventArgs> Success;

        public event EventHandler<CachedImageEvents.ErrorEventArgs> Error;

        public event EventHandler<CachedImageEvents.FinishEventArgs> Finish;

        [TypeConverter(typeof(ImageSourceConverter))]
        public ImageSource Source
        {
            get => (ImageSource)GetValue(SourceProperty);
            set => SetValue(SourceProperty, value);
        }

        /// <summary>How the picture is fitted into the view's bounds.</summary>
        public Aspect Aspect
        {
            get => (Aspect)GetValue(AspectProperty);
            set => SetValue(AspectProperty, value);
        }

        /// <summary>Executed with the SuccessEventArgs after each successful load.</summary>
        public ICommand SuccessCommand
        {
            get => (ICommand)GetValue(SuccessCommandProperty);
            set => SetValue(SuccessCommandProperty, value);
        }

        public bool IsLoading => (bool)GetValue(IsLoadingProperty);

        /// <summary>
        /// Gives the cache key of a source; without one, file and URI sources are cached under
        /// their path and stream sources are not cached.
        /// </summary>
        public ICacheKeyFactory CacheKeyFactory { get; set; }

        /// <summary>Kept for the platform side, which downsamples when it decodes.</summary>
        public bool DownsampleUseDipUnits { get; set; }

        public CacheType CacheType { get; set; } = CacheType.All;

        /// <summary>
        /// Starts loading the current source; a load still running for an earlier source is
        /// cancelled and reports nothing.
        /// </summary>
        private void Reload()
        {
            _loading?.Cancel();
            _loading = null;
            var source = Source;
            if (source == null)
            {
                SetValue(IsLoadingPropertyKey, false);
                return;
            }
            var loading = new CancellationTokenSource();
            _loading = loading;
            _ = LoadAsync(source, loading.Token);
        }

        private async Task LoadAsync(ImageSource source, CancellationToken token)
        {
            SetValue(IsLoadingPropertyKey, true);
            Exception error = null;
            try
            {
                var key = CacheKeyFactory != null ? CacheKeyFactory.GetKey(source, BindingContext) : DefaultKey(source);
                var open = Opener(source);
                // The source is read off the calling thread; the events come back to its context.
                await Task.Run(() => ImageService.Instance.LoadAsync(key, open, 0, 0, token), token);
            }
            catch (Exception e)
            {
                error = e;
            }
            if (token.IsCancellationRequested)
            {
                return;
            }

            SetValue(IsLoadingPropertyKey, false);
            if (error == null)
            {
                var args = new CachedImageEvents.SuccessEventArgs();
                Success?.Invoke(this, args);
                var command = SuccessCommand;
                if (command != null && command.CanExecute(args))
                {
                    command.Execute(args);
                }
            }
            else
            {
                Error?.Invoke(this, new CachedImageEvents.ErrorEventArgs(error));
            }
            Finish?.Invoke(this, new CachedImageEvents.FinishEventArgs());
        }

        private static string DefaultKey(ImageSource source)
        {
            switch (source)
            {
                case FileImageSource file:
                    return file.File;
                case UriImageSource uri:
                    return uri.Uri?.ToString();
                default:
                    return null;
            }
        }

        private static Func<CancellationToken, Task<Stream>> Opener(ImageSource source)
        {
            switch (source)
            {
                case FileImageSource file:
                    return token => Task.FromResult<Stream>(File.OpenRead(file.File));
                case UriImageSource uri:
                    return token => ImageService.OpenUrlAsync(uri.Uri.ToString(), token);
                case StreamImageSource stream when stream.Stream != null:
                    return stream.Stream;
                default:
                    throw new NotSupportedException($"{source.GetType().Name} is not supported.");
            }
        }
    }
}
