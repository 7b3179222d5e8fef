using System.IO;
using FENLEDEX.Library.Layout;
using FENLEDEX.Models.Layout.DecorationItem.Base;
using FENLEDEX.Models.Renderer;
using Xamarin.Forms;

namespace FENLEDEX.Models.Layout.DecorationItem
{
    /// <summary>
    /// QR code decoration: the QR code of UrlString, drawn in the size chosen with
    /// SelectQrCodeSize. A larger size can hold a longer URL (more QR modules).
    /// </summary>
    public class QrCodeItem : BaseDecorationItem
    {
        /// <summary>
        /// Side of the QR code on the page and of its picture [px of the printed page], by the
        /// chosen size: each size holds the modules it allows (MaxDimension) at about 8 px a module.
        /// </summary>
        public int QrCodeImageSize
        {
            get
            {
                switch (_selectQrCodeSize)
                {
                    case QrCodeSize.Small:
                        return 256;
                    case QrCodeSize.Middle:
                        return 352;
                    case QrCodeSize.Large:
                        return 448;
                    default:
                        return 544;
                }
            }
        }

        private readonly PrintAttributes _printAttributes;
        private string _urlString;
        private QrCodeSize _selectQrCodeSize = QrCodeSize.Small;
        private Stream _qrCodeImageStream;

        public QrCodeItem(PrintAttributes printAttributes) : base()
        {
            _printAttributes = printAttributes;
        }

        public override int LayerLevel => (int)DecorationLayerLevel.QrCode;

        public PrintAttributes PrintAttributes => _printAttributes;

        public string UrlString
        {
            get => _urlString;
            set
            {
                if (SetProperty(ref _urlString, value))
                {
                    UpdateQrCodeImage();
                    RaisePropertyChanged(nameof(IsEnabledQrCode));
                }
            }
        }

        public QrCodeSize SelectQrCodeSize
        {
            get => _selectQrCodeSize;
            set
            {
                if (SetProperty(ref _selectQrCodeSize, value))
                {
                    UpdateQrCodeImage();
                    // A QR code on the page keeps its centre and takes the side of the new size.
                    if (0f < OriginalWidth)
                    {
                        InitSizeFromOriginalSize(OriginalTranslationX, OriginalTranslationY, QrCodeImageSize, QrCodeImageSize, PreviewRetio);
                    }
                }
            }
        }

        /// <summary>
        /// A QR code is shown only once it has a URL.
        /// </summary>
        public bool IsEnabledQrCode => !string.IsNullOrEmpty(_urlString);

        public Stream QrCodeImageStream => _qrCodeImageStream;

        /// <summary>
        /// Whether the QR code of url stays readable at size: the number of modules on a side
        /// must not exceed what the size allows (Oversize allows any).
        /// </summary>
        public bool ValidateQrCodeSize(string url, QrCodeSize size)
        {
            if (string.IsNullOrEmpty(url))
            {
                return true;
            }

            int dimension;
            try
            {
                dimension = QrCodeRendererUtils.GetDimensionForVersion(url);
            }
            catch (System.Exception)
            {
                // too long for any QR version
                return false;
            }
            return dimension <= MaxDimension(size);
        }

        private static int MaxDimension(QrCodeSize size)
        {
            switch (size)
            {
                case QrCodeSize.Small:
                    return 33;      // version 4
                case QrCodeSize.Middle:
                    return 45;      // version 7
                case QrCodeSize.Large:
                    return 57;      // version 10
                default:
                    return int.MaxValue;
            }
        }

        private void UpdateQrCodeImage()
        {
            _qrCodeImageStream?.Dispose();
            _qrCodeImageStream = null;
            if (!string.IsNullOrEmpty(_urlString))
            {
                DependencyService.Get<IQrCodeRenderer>()?.DrawQrCode(out _qrCodeImageStream, _urlString, QrCodeImageSize);
            }
            RaisePropertyChanged(nameof(QrCodeImageStream));
        }

        public override void UpdateDataSource()
        {
            UpdateQrCodeImage();
        }

        public override Stream LoadImage()
        {
            if (_qrCodeImageStream == null)
            {
                return null;
            }
            _qrCodeImageStream.Position = 0;
            var copy = new MemoryStream();
            _qrCodeImageStream.CopyTo(copy);
            _qrCodeImageStream.Position = 0;
            copy.Position = 0;
            return copy;
        }

        public override void Dispose()
        {
            _qrCodeImageStream?.Dispose();
            _qrCodeImageStream = null;
            base.Dispose();
        }
    }
}
