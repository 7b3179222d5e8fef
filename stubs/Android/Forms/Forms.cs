// Stand-in for Xamarin.Forms.Platform.Android's start-up (Xamarin.Forms.Forms.Init) and its platform
// services: the one main thread (the phone's UI thread) for BeginInvokeOnMainThread, timers and
// animation ticks; named font sizes as Android's text appearances; hashes; web streams through
// HttpClient; the app's isolated storage under its files folder; URIs opened in the phone's browser;
// sizes of native controls estimated from their text (measured with SkiaSharp) or picture; and the
// system styles Forms' Application asks for.
using System;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Android;
using Android.OS;
using SkiaSharp;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Platform.Android;
using AContext = Android.Content.Context;

namespace Xamarin.Forms
{
    public static class Forms
    {
        /// <summary>The activity Forms was started from.</summary>
        public static AContext Context { get; private set; }

        public static bool IsInitialized { get; private set; }

        /// <summary>Installs the platform services (main thread, timers, sizes ...), the device
        /// information and the system styles, and registers the app's renderers, effects and services.</summary>
        public static void Init(AContext activity, Bundle bundle)
        {
            Context = activity;
            if (IsInitialized)
            {
                return;
            }
            Device.PlatformServices = new AndroidPlatformServices();
            Device.Info = new AndroidDeviceInfo();
            var configuration = new global::Android.Content.Res.Configuration();
            Device.SetIdiom(configuration.SmallestScreenWidthDp >= 600 ? TargetIdiom.Tablet : TargetIdiom.Phone);
            Device.SetFlowDirection(FlowDirection.LeftToRight);
            DependencyService.Register<ISystemResourcesProvider, SystemResourcesProvider>();
            Registrar.RegisterAll(new[] { typeof(ExportRendererAttribute) });
            IsInitialized = true;
        }
    }
}

namespace Xamarin.Forms.Platform.Android
{
    internal sealed class AndroidPlatformServices : IPlatformServices
    {
        private static readonly HttpClient Http = new HttpClient();

        public bool IsInvokeRequired => !MainThread.IsCurrent;

        public string RuntimePlatform => Device.Android;

        /// <summary>
        /// This is always Light here, while Forms on Android reports Dark when the device's night
        /// mode is on.
        /// </summary>
        public OSAppTheme RequestedTheme => OSAppTheme.Light;

        public void BeginInvokeOnMainThread(Action action) => MainThread.Post(action, 0, null);

        public Ticker CreateTicker() => new MainThreadTicker();

        public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies().Where(a => !a.IsDynamic).ToArray();

        public string GetHash(string input) => GetMD5Hash(input);

        public string GetMD5Hash(string input)
        {
            using (var md5 = MD5.Create())
            {
                return string.Concat(md5.ComputeHash(Encoding.UTF8.GetBytes(input)).Select(b => b.ToString("x2")));
            }
        }

        /// <summary>Android's text appearances: Small 14, Medium 18, Large 22, Micro 10 (sp).</summary>
        public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes)
        {
            switch (size)
            {
                case NamedSize.Micro: return 10;
                case NamedSize.Small: return 14;
                case NamedSize.Medium: return 18;
                case NamedSize.Large: return 22;
                case NamedSize.Body: return 16;
                case NamedSize.Caption: return 12;
                case NamedSize.Header: return 96;
                case NamedSize.Subtitle: return 16;
                case NamedSize.Title: return 24;
                default: return 14;
            }
        }

        public Color GetNamedColor(string name) => Color.Default;

        public async Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken)
        {
            var response = await Http.GetAsync(uri, cancellationToken).ConfigureAwait(false);
            if (!response.IsSuccessStatusCode)
            {
                return null;
            }
            return await response.Content.ReadAsStreamAsync().ConfigureAwait(false);
        }

        public IIsolatedStorageFile GetUserStoreForApplication() => new FolderStorage(Path.Combine(StubHost.FilesDir, ".config", ".isolated-storage"));

        public void OpenUriAction(Uri uri)
        {
            var intent = new global::Android.Content.Intent(global::Android.Content.Intent.ActionView, global::Android.Net.Uri.Parse(uri.ToString()));
            intent.AddFlags(global::Android.Content.ActivityFlags.NewTask);
            (global::Android.App.Application.Context ?? Forms.Context).StartActivity(intent);
        }

        public void StartTimer(TimeSpan interval, Func<bool> callback)
        {
            var delay = (long)Math.Max(0, interval.TotalMilliseconds);
            void Tick()
            {
                if (callback())
                {
                    MainThread.Post(Tick, delay, null);
                }
            }
            MainThread.Post(Tick, delay, null);
        }

        public void QuitApplication()
        {
            foreach (var activity in StubHost.Activities.Reverse())
            {
                activity.Finish();
            }
        }

        /// <summary>
        /// Forms on Android measures the renderer's native view. This stub instead estimates a size
        /// in NativeSizes from text metrics, a picture's pixels or fixed values, and gives zero for
        /// any other view.
        /// </summary>
        public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint) => NativeSizes.Measure(view, widthConstraint, heightConstraint);

        /// <summary>Animation frames every 16 ms on the main thread while animations run.</summary>
        private sealed class MainThreadTicker : Ticker
        {
            private bool _enabled;
            private long _last;

            /// <summary>
            /// Frames come from a 16 ms post loop on the main thread, while Forms' Android ticker
            /// is driven by a ValueAnimator in step with the display.
            /// </summary>
            protected override void EnableTimer()
            {
                if (_enabled)
                {
                    return;
                }
                _enabled = true;
                _last = MainThread.UptimeMillis;
                MainThread.Post(Frame, 16, this);
            }

            protected override void DisableTimer()
            {
                _enabled = false;
                MainThread.Remove(null, this);
            }

            private void Frame()
            {
                if (!_enabled)
                {
                    return;
                }
                var now = MainThread.UptimeMillis;
                SendSignals(now - _last);
                _last = now;
                if (_enabled)
                {
                    MainThread.Post(Frame, 16, this);
                }
            }
        }

        private sealed class FolderStorage : IIsolatedStorageFile
        {
            private readonly string _root;

            public FolderStorage(string root)
            {
                _root = root;
                Directory.CreateDirectory(root);
            }

            private string Full(string path) => Path.Combine(_root, path.TrimStart('/'));

            public Task CreateDirectoryAsync(string path)
            {
                Directory.CreateDirectory(Full(path));
                return Task.CompletedTask;
            }

            public Task<bool> GetDirectoryExistsAsync(string path) => Task.FromResult(Directory.Exists(Full(path)));

            public Task<bool> GetFileExistsAsync(string path) => Task.FromResult(File.Exists(Full(path)));

            public Task<DateTimeOffset> GetLastWriteTimeAsync(string path) => Task.FromResult(new DateTimeOffset(File.GetLastWriteTimeUtc(Full(path))));

            public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access) => Task.FromResult<Stream>(new FileStream(Full(path), mode, access));

            public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access, FileShare share) => Task.FromResult<Stream>(new FileStream(Full(path), mode, access, share));
        }
    }

    internal sealed class AndroidDeviceInfo : DeviceInfo
    {
        public AndroidDeviceInfo()
        {
            // Orientation is read once from the stub host's screen here. Forms on Android updates
            // it when the configuration changes.
            CurrentOrientation = StubHost.ScreenHeightPixels >= StubHost.ScreenWidthPixels ? DeviceOrientation.Portrait : DeviceOrientation.Landscape;
        }

        public override Size PixelScreenSize => new Size(StubHost.ScreenWidthPixels, StubHost.ScreenHeightPixels);

        public override Size ScaledScreenSize => new Size(StubHost.ScreenWidthPixels / StubHost.Density, StubHost.ScreenHeightPixels / StubHost.Density);

        public override double ScalingFactor => StubHost.Density;
    }

    /// <summary>The styles Device.Styles names, with Android's text sizes.</summary>
    internal sealed class SystemResourcesProvider : ISystemResourcesProvider
    {
        public IResourceDictionary GetSystemResources()
        {
            Style LabelStyle(double size, FontAttributes attributes = FontAttributes.None)
            {
                var style = new Style(typeof(Label));
                style.Setters.Add(new Setter { Property = Label.FontSizeProperty, Value = size });
                style.Setters.Add(new Setter { Property = Label.FontAttributesProperty, Value = attributes });
                return style;
            }
            return new ResourceDictionary
            {
                [Device.Styles.TitleStyleKey] = LabelStyle(22),
                [Device.Styles.SubtitleStyleKey] = LabelStyle(18),
                [Device.Styles.BodyStyleKey] = LabelStyle(14),
                [Device.Styles.CaptionStyleKey] = LabelStyle(14),
                [Device.Styles.ListItemTextStyleKey] = LabelStyle(18),
                [Device.Styles.ListItemDetailTextStyleKey] = LabelStyle(14),
            };
        }
    }

    /// <summary>Sizes (in dp) the native control of a Forms view would ask for.</summary>
    internal static class NativeSizes
    {
        public static SizeRequest Measure(VisualElement view, double widthConstraint, double heightConstraint)
        {
            switch (view)
            {
                case Label label:
                    return Text(label.FormattedText?.ToString() ?? label.Text, label.FontSize, label.FontAttributes, widthConstraint,
                        label.LineBreakMode == LineBreakMode.WordWrap || label.LineBreakMode == LineBreakMode.CharacterWrap, label.Padding, 0, 0);
                case Button button:
                    return Text(button.Text, button.FontSize, button.FontAttributes, widthConstraint, false, new Thickness(16, 14), 88, 48);
                case Entry entry:
                    return Text(string.IsNullOrEmpty(entry.Text) ? entry.Placeholder : entry.Text, entry.FontSize, entry.FontAttributes, widthConstraint, false, new Thickness(4, 13), 0, 45);
                case Editor editor:
                    return Text(string.IsNullOrEmpty(editor.Text) ? editor.Placeholder : editor.Text, editor.FontSize, editor.FontAttributes, widthConstraint, true, new Thickness(4, 13), 0, 45);
                case SearchBar search:
                    return Text(search.Placeholder, search.FontSize, search.FontAttributes, widthConstraint, false, new Thickness(48, 13), 0, 48);
                case Picker picker:
                    return Text(picker.SelectedItem?.ToString() ?? picker.Title, picker.FontSize, picker.FontAttributes, widthConstraint, false, new Thickness(4, 13), 0, 45);
                case Switch _:
                    return new SizeRequest(new Size(51, 31));
                case CheckBox _:
                    return new SizeRequest(new Size(32, 32));
                case ActivityIndicator _:
                    return new SizeRequest(new Size(48, 48));
                case Slider _:
                case Stepper _:
                    return new SizeRequest(new Size(double.IsInfinity(widthConstraint) ? 100 : widthConstraint, 40));
                case ProgressBar _:
                    return new SizeRequest(new Size(double.IsInfinity(widthConstraint) ? 100 : widthConstraint, 4));
                case Image image:
                    return new SizeRequest(Picture(image.Source));
                case ImageButton imageButton:
                    return new SizeRequest(Picture(imageButton.Source));
            }
            return new SizeRequest(new Size(0, 0));
        }

        private static SizeRequest Text(string text, double fontSize, FontAttributes attributes, double widthConstraint, bool wrap, Thickness padding, double minWidth, double minHeight)
        {
            using (var paint = new SKPaint { TextSize = (float)(fontSize > 0 ? fontSize : 14), Typeface = SKTypeface.FromFamilyName("sans-serif", (attributes & FontAttributes.Bold) != 0 ? SKFontStyle.Bold : SKFontStyle.Normal) })
            {
                var lines = (text ?? string.Empty).Split('\n');
                var lineHeight = Math.Ceiling(paint.FontSpacing);
                var width = lines.Select(l => (double)paint.MeasureText(l)).DefaultIfEmpty(0).Max();
                var lineCount = (double)lines.Length;
                var available = widthConstraint - padding.HorizontalThickness;
                if (wrap && !double.IsInfinity(widthConstraint) && width > available && available > 0)
                {
                    lineCount = lines.Sum(l => Math.Max(1, Math.Ceiling(paint.MeasureText(l) / available)));
                    width = available;
                }
                var size = new Size(Math.Max(minWidth, Math.Ceiling(width) + padding.HorizontalThickness), Math.Max(minHeight, lineCount * lineHeight + padding.VerticalThickness));
                return new SizeRequest(size, new Size(Math.Min(size.Width, 40), size.Height));
            }
        }

        /// <summary>A picture's size in dp: a drawable of the app's resources (by its density folder) or
        /// a file; unknown otherwise.</summary>
        private static Size Picture(ImageSource source)
        {
            if (!(source is FileImageSource file) || string.IsNullOrEmpty(file.File))
            {
                return Size.Zero;
            }
            var path = File.Exists(file.File) ? file.File : null;
            var scale = (double)StubHost.Density;
            if (path == null)
            {
                var id = ResourceTable.GetId("drawable", Path.GetFileNameWithoutExtension(file.File));
                path = id == 0 ? null : ResourceTable.FindFile(id);
                var folder = path == null ? string.Empty : Path.GetFileName(Path.GetDirectoryName(path));
                scale = folder.EndsWith("xxxhdpi") ? 4 : folder.EndsWith("xxhdpi") ? 3 : folder.EndsWith("xhdpi") ? 2 : folder.EndsWith("hdpi") ? 1.5 : 1;
            }
            if (path == null)
            {
                return Size.Zero;
            }
            using (var codec = SKCodec.Create(path))
            {
                return codec == null ? Size.Zero : new Size(codec.Info.Width / scale, codec.Info.Height / scale);
            }
        }
    }
}
