// Stand-in for ZXing.Net.Mobile.Forms.ZXingScannerView (ZXing.Net.Mobile.Forms package). The camera is a
// device: a host hands the view a picture file through ScanFile, which decodes it with ZXing.Net as the
// camera's frame analysis would.
using System.IO;
using System.Windows.Input;
using SkiaSharp;
using Xamarin.Forms;
using ZXing.Mobile;

namespace ZXing.Net.Mobile.Forms
{
    public class ZXingScannerView : View
    {
        public static readonly BindableProperty ResultProperty =
            BindableProperty.Create(nameof(Result), typeof(Result), typeof(ZXingScannerView), null, BindingMode.OneWayToSource);

        public static readonly BindableProperty ScanResultCommandProperty =
            BindableProperty.Create(nameof(ScanResultCommand), typeof(ICommand), typeof(ZXingScannerView));

        public static readonly BindableProperty IsScanningProperty =
            BindableProperty.Create(nameof(IsScanning), typeof(bool), typeof(ZXingScannerView), false);

        public static readonly BindableProperty IsAnalyzingProperty =
            BindableProperty.Create(nameof(IsAnalyzing), typeof(bool), typeof(ZXingScannerView), true);

        /// <summary>The last code found.</summary>
        public Result Result
        {
            get => (Result)GetValue(ResultProperty);
            set => SetValue(ResultProperty, value);
        }

        /// <summary>Executed with the Result each time a code is found.</summary>
        public ICommand ScanResultCommand
        {
            get => (ICommand)GetValue(ScanResultCommandProperty);
            set => SetValue(ScanResultCommandProperty, value);
        }

        /// <summary>Whether the camera runs.</summary>
        public bool IsScanning
        {
            get => (bool)GetValue(IsScanningProperty);
            set => SetValue(IsScanningProperty, value);
        }

        /// <summary>Whether the frames are looked at for codes.</summary>
        public bool IsAnalyzing
        {
            get => (bool)GetValue(IsAnalyzingProperty);
            set => SetValue(IsAnalyzingProperty, value);
        }

        public MobileBarcodeScanningOptions Options { get; set; }

        /// <summary>
        /// Shows the camera the picture in the file. While the view is scanning and analyzing, the
        /// picture is decoded; a code found becomes Result and is handed to ScanResultCommand.
        /// Returns the code found, or null (also when the camera is off or not analyzing).
        /// </summary>
        public Result ScanFile(string path)
        {
            if (!IsScanning || !IsAnalyzing)
            {
                return null;
            }

            Result result;
            using (var stream = File.OpenRead(path))
            using (var codec = SKCodec.Create(stream))
            {
                if (codec == null)
                {
                    throw new InvalidDataException($"{path} is not a picture.");
                }
                var info = new SKImageInfo(codec.Info.Width, codec.Info.Height, SKColorType.Rgba8888, SKAlphaType.Unpremul);
                using (var bitmap = SKBitmap.Decode(codec, info))
                {
                    var luminance = new RGBLuminanceSource(bitmap.Bytes, bitmap.Width, bitmap.Height, RGBLuminanceSource.BitmapFormat.RGBA32);
                    var reader = new BarcodeReaderGeneric();
                    reader.Options.TryHarder = true;
                    var formats = Options?.PossibleFormats;
                    if (formats != null && formats.Count > 0)
                    {
                        reader.Options.PossibleFormats = formats;
                    }
                    result = reader.Decode(luminance);
                }
            }

            if (result != null)
            {
                Result = result;
                var command = ScanResultCommand;
                if (command != null && command.CanExecute(result))
                {
                    command.Execute(result);
                }
            }
            return result;
        }
    }
}
