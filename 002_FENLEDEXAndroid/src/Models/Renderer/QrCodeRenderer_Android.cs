/*
 * Renders text as a QR code PNG for IQrCodeRenderer, using ZXing's BarcodeWriter with an Android
 * BitmapRenderer and encoding options that QrCodeRendererUtils builds from the requested size. The
 * caller receives null instead of a stream when the text is empty or encoding throws.
 */
using System;
using System.IO;
using Android.Graphics;
using FENLEDEX.Android.Common;
using FENLEDEX.Library.Log;
using FENLEDEX.Models.Renderer;
using ZXing;
using ZXing.Common;
using ZXing.Mobile;

[assembly: Xamarin.Forms.Dependency(typeof(FENLEDEX.Android.Models.Renderer.QrCodeRenderer_Android))]

namespace FENLEDEX.Android.Models.Renderer
{
    public class QrCodeRenderer_Android : IQrCodeRenderer
    {
        public QrCodeRenderer_Android()
        {
        }

        void IQrCodeRenderer.DrawQrCode(out Stream qrCodeImageStream, string text, int imageSize)
        {
            qrCodeImageStream = null;

            if (string.IsNullOrEmpty(text))
            {
                return;
            }

            try
            {
                // Convert a string to qrcode image.
                BarcodeWriter w = new BarcodeWriter();
                w.Format = BarcodeFormat.QR_CODE;
                w.Options = QrCodeRendererUtils.CreateQrCodeEncodingOptions(imageSize);
                w.Renderer = new BitmapRenderer();

                // The PNG stream is created while the bitmap is still alive; the bitmap is
                // disposed when the using block ends.
                using (Bitmap image = w.Write(text))
                {
                    qrCodeImageStream = ImageUtils.CreatePNGStream(image);
                }
            }
            catch (Exception ex)
            {
                DebugLog.Error(this, ex);
                qrCodeImageStream = null;
            }
        }
    }
}
