/*
 * Decodes an image file with SkiaSharp, draws it onto a new bitmap turned by 0, 90, 180 or 270
 * degrees, and writes the result as JPEG into a stream the caller supplies. GetImageSize reports
 * the decoded size without any rotation. RotateImage first works out the output size from the
 * angle. It then sets up the canvas transform, draws the source once and encodes the bitmap. Calls
 * to RotateImage on one instance are serialised by a lock. Cancellation is checked only after
 * drawing, and whether it is checked depends on the app-wide current printer type.
 */
using SkiaSharp;
using System;
using System.IO;
using System.Threading;
using Xamarin.Forms;

namespace FENLEDEX.Models.Printer
{
    /// <summary>
    /// プリンタデバイスへ印刷用の画像を回転してレンダリングするクラス
    /// </summary>
    public class PrinterPrintImageRenderer
    {
        /// <summary>
        /// 回転させる角度
        /// </summary>
        public enum Angle
        {
            /// <summary>
            /// 角度なし
            /// </summary>
            Rotate0,

            /// <summary>
            /// 時計回りに９０度回転
            /// </summary>
            Rotate90,

            /// <summary>
            /// 180 度回転
            /// </summary>
            Rotate180,

            /// <summary>
            /// 反時計回りに 90 度回転
            /// </summary>
            Rotate270,
        }

        /// <summary>
        /// 画像のサイズを求める
        /// </summary>
        /// <param name="filePath">画像のファイル名</param>
        /// <returns>Size対象の</returns>
        public Size GetImageSize(string filePath)
        {
            if (filePath == null) {
                throw new ArgumentNullException("filePath");
            }

            // The whole file is decoded only to read its dimensions, and the bitmap is disposed
            // before returning; the size is the stored orientation, with no rotation applied.
            using (SKBitmap bitmap = SKBitmap.Decode(filePath)) {
                return new Size(bitmap.Width, bitmap.Height);
            }
        }

        /// <summary>
        /// スレッドの同時実行を許可しない
        /// </summary>
        private Object _renderLock = new Object();
        /// <summary>
        /// 印刷用に回転し画像を生成する
        /// 回転に伴いWidth、Heightが入れ替わるので、
        /// 回転角度（angle）から出力画像の幅と高さを入れ替える
        /// </summary>
        /// <param name="stream">対象のストリーム</param>
        /// <param name="filePath">対象画像ファイル</param>
        /// <param name="angle">回転角度</param>
        /// <param name="cancelToken">キャンセルトークン</param>
        public void RotateImage(Stream stream, string filePath, PrinterPrintImageRenderer.Angle angle, CancellationToken cancelToken)
        {
            // The lock covers the whole call, so two renders on the same instance run one after
            // another and never interleave; GetImageSize does not take this lock.
            lock (_renderLock) {
                try {
                    Library.Log.DebugLog.Start(this);

                    if (filePath == null)
                    {
                        throw new ArgumentNullException("filePath");
                    }

                    using (SKBitmap inBitmap = SKBitmap.Decode(filePath)) {
                        int outWidth = inBitmap.Width;
                        int outHeight = inBitmap.Height;
                        // Quarter turns swap the output dimensions: a 600×400 source with Rotate90
                        // or Rotate270 gives a 400×600 bitmap, while Rotate0 and Rotate180 keep
                        // 600×400.
                        if (angle == Angle.Rotate90 || angle == Angle.Rotate270) {
                            outWidth = inBitmap.Height;
                            outHeight = inBitmap.Width;
                        }
                        using (SKBitmap outBitmap = new SKBitmap(outWidth, outHeight)) {
                            using (SKCanvas canvas = new SKCanvas(outBitmap)) {
                                // Clear fills the new bitmap with transparent pixels before the
                                // source is drawn over it.
                                canvas.Clear();

                                switch (angle) {
                                case Angle.Rotate90:
                                    // A 90-degree clockwise turn about the origin would push the
                                    // image into negative x, so the canvas is first shifted right
                                    // by the source height; a source point (x, y) then lands at
                                    // (height − y, x), inside the output.
                                    canvas.Translate(inBitmap.Height, 0);
                                    canvas.RotateDegrees(90);
                                    break;
                                case Angle.Rotate180:
                                    // The half turn pivots about the source centre, and because
                                    // the size is unchanged this is also the output centre.
                                    canvas.RotateDegrees(180, inBitmap.Width / 2, inBitmap.Height / 2);
                                    break;
                                case Angle.Rotate270:
                                    // For the counter-clockwise turn, shifting down by the source
                                    // width makes a point (x, y) land at (y, width − x).
                                    canvas.Translate(0, inBitmap.Width);
                                    canvas.RotateDegrees(-90);
                                    break;
                                case Angle.Rotate0:
                                    break;
                                default:
                                    break;
                                }

                                // bitmapをそのまま描画。
                                canvas.DrawBitmap(inBitmap, new SKPoint());
                            }

                            if (App.ApplicationCurrentDataModel.PrinterDataModel.CurrentPrinterType != Library.Constants.PrinterTypeConstans.PrinterType.CP2ndG) {
                                // CP2ndGでキャンセルで画像を消すと残量表示が出ない為、CP2ndGはチェックしない
                                cancelToken.ThrowIfCancellationRequested();
                            }
                            // Encoding happens only after the cancellation check, so a cancelled
                            // render for a type other than CP2ndG throws
                            // OperationCanceledException and writes nothing to the stream; 100 is
                            // the highest JPEG quality setting.
                            using (var outputImage = SKImage.FromBitmap(outBitmap)) {
                                outputImage.Encode(SKEncodedImageFormat.Jpeg, 100).SaveTo(stream);
                            }
                        }
                    }
                }
                catch (Exception e) {
                    // Every failure, cancellation included, is logged and then rethrown unchanged,
                    // and the finally block logs the end whatever happened.
                    Library.Log.DebugLog.Error(this, e);
                    throw;
                }
                finally {
                    Library.Log.DebugLog.End(this);
                }
            }
        }
    }
}
