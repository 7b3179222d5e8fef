/*
 * Shows a QR-code scanner with a dimmed overlay that marks the scanning square. The constructor
 * limits ZXing to QR codes. On Android it picks a camera resolution and sizes the scanner view to
 * that resolution's aspect ratio; on other platforms the view simply fills its layout. A
 * translucent SkiaSharp canvas over the grid paints the mask. The canvas ignores touches, so input
 * still reaches the views behind it.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using FENLEDEX.ViewModels.Pages;
using FENLEDEX.Common.NavigationService;
using ZXing.Net.Mobile.Forms;
using ZXing.Mobile;
using FENLEDEX.Resources.Localize;
using FENLEDEX.Models.DeviceCapabilities;
using System.Linq;
using ZXing;
using ZXing.Common;
using ZXing.QrCode;
using Rg.Plugins.Popup.Services;
using SkiaSharp;
using SkiaSharp.Views.Forms;

namespace FENLEDEX.Views.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class QRCodeReaderPage : Base.BasePage, INavigationView<QRCodeReaderViewModel>
    {
        SKCanvasView _canvasView;
        public QRCodeReaderPage()
        {
            InitializeComponent();

            DependencyService.Get<ICameraInfo>();

            // アスペクト比の強制
            var opt = new MobileBarcodeScanningOptions
            {
                PossibleFormats = new List<BarcodeFormat>() { BarcodeFormat.QR_CODE },
            };
            if (Device.RuntimePlatform == "Android")
            {
                // Androidは、カメラの推奨解像度から選択する必要がある
                opt.CameraResolutionSelector += (List<CameraResolution> availableResolutions) =>
                {
                    CameraResolution result = null;
                    // The first resolution in the callback's list that fits the width and height
                    // bounds wins. If none fits, result stays null and no resize happens.
                    foreach (var val in availableResolutions)
                    {
                        // スマートフォン比で縦が長いSharpなどの場合、アスペクト比が改善され横が潰れるので、横幅が1000を超えるものは選択しない
                        if (val.Width >= 640 && val.Width <= 1000 && val.Height >= 360 && val.Height <= 1000)
                        {
                            result = new CameraResolution() { Width = val.Width, Height = val.Height, };
                            // Resizing happens inside the selector, so it uses whatever page size
                            // exists when the camera asks for a resolution.
                            ResizeQRScanView(result);
                            break;
                        }
                    }
                    return result;
                };
            }
            else
            {
                QRScanView.VerticalOptions = LayoutOptions.FillAndExpand;
                QRScanView.HorizontalOptions = LayoutOptions.FillAndExpand;
            }
            QRScanView.Options = opt;

            _canvasView = new SKCanvasView();
            _canvasView.PaintSurface += OnCanvasViewPaintSurface;

            _canvasView.Opacity=0.6;
            _canvasView.Margin=new Thickness(0,0,0,0);
            _canvasView.InputTransparent = true;
            // Index 0 puts the canvas first in the grid's child order, and the spans stretch it
            // over all three rows and columns.
            QRGridView.Children.Insert(0, _canvasView);
            Grid.SetRowSpan(_canvasView, 3);
            Grid.SetColumnSpan(_canvasView, 3);
        }
        ~QRCodeReaderPage()
        {
            _canvasView.PaintSurface -= OnCanvasViewPaintSurface;
        }
        void OnCanvasViewPaintSurface(object sender, SKPaintSurfaceEventArgs args)
        {
            SKImageInfo info = args.Info;
            SKSurface surface = args.Surface;
            SKCanvas canvas = surface.Canvas;

            canvas.Clear();

            // Converts layout units to canvas pixels using the smaller ratio. For example, a
            // 1080-pixel canvas on a 360-unit-wide page gives 3, so the 260-unit square becomes
            // 780 pixels.
            float canvasScale = (float)Math.Min((float)info.Width/(float)Width, (float)info.Height/(float)Height);
            
            SKSize sz = new Size(260,260).ToSKSize();
            sz.Width *= canvasScale;
            sz.Height *= canvasScale;
            
            SKRect rect = new SKRect();
            rect.Left = info.Width/2 - sz.Width/2;
            rect.Top = info.Height/2 - sz.Height/2;
            rect.Right = info.Width/2 +sz.Width/2;
            rect.Bottom = info.Height/2 + sz.Height/2;

            using (SKPaint paint = new SKPaint())
            using (SKPath path = new SKPath())
            {
                paint.Color = Color.Black.ToSKColor();

                // The inverse fill paints everything outside the rectangle, so only the square
                // stays clear; at opacity 0.6 the rest looks dimmed.
                path.FillType = SKPathFillType.InverseEvenOdd;
                path.AddRoundRect(rect, 0, 0);
                canvas.DrawPath(path, paint);
            }

            using (SKPaint paint = new SKPaint())
            using (SKPath path = new SKPath())
            {
                paint.Style = SKPaintStyle.Stroke;
                paint.Color = Color.White.ToSKColor();
                paint.StrokeWidth = 2f;
                paint.IsAntialias = true;

                // Draws a 2-pixel white outline along the same rectangle so the clear square's
                // edge is visible.
                path.AddRoundRect(rect, 0, 0);
                canvas.DrawPath(path, paint);
            }
        }
        /// <summary>
        /// Treats the resolution as landscape on a portrait page, so its Height is matched to page
        /// width. For example, a page 360 wide and a 960x540 resolution give scale 0.667 and
        /// heightFit 640. If content is taller than 640, the view becomes 360x640; otherwise it
        /// fills the height and its width is scaled instead.
        /// </summary>
        void ResizeQRScanView(CameraResolution selectedResolution)
        {
            // 幅合わせの縮尺
            var scale = this.Width/ selectedResolution.Height;
            // 縮尺を合わせた高さ
            var heightFit =  selectedResolution.Width * scale;

            if (this.Content.Height > heightFit)
            {
                // 縦サイズを超えたので、高さを縁とる
                QRScanView.HeightRequest = heightFit;
                QRScanView.WidthRequest = this.Width;
            }
            else
            {
                // 縦サイズが大丈夫、幅を縁とる
                scale = this.Height / selectedResolution.Width;
                var widthFit = selectedResolution.Height * scale;
                QRScanView.HeightRequest = this.Height;
                QRScanView.WidthRequest = widthFit;
            }
        }
    }
}
