/*
 * Holds what the app keeps about a registered printer, the outcome of a print, and a helper that
 * rotates image files. Printer is a DataContract whose DataMember properties are serialized under
 * snake_case names; battery level, connection status and power info have no DataMember, so they
 * exist only at runtime. The Wi-Fi password is serialized only through the private _password
 * member. The public Password property converts through CryptUtils on every access, with a
 * parameter built from AppInfo.ParamData. PrintImageRenderer decodes a file with SkiaSharp,
 * redraws it into a bitmap turned by a multiple of a quarter turn, and writes JPEG to a stream the
 * caller supplies, one rotation at a time per renderer.
 */
using System;
using System.IO;
using System.Runtime.Serialization;
using System.Threading;
using SkiaSharp;
using Xamarin.Forms;
using FENLEDEX.Constants;
using FENLEDEX.Library.Common;
using FENLEDEX.Library.Log;
using static FENLEDEX.Constants.PrinterConstatns;
using FENLEDEX.Models.AppInfo;
using FENLEDEX.Models.Printer.PrinterProtocol.CPNP;

namespace FENLEDEX.Models.Printer
{
    /// <summary>
    /// プリンタ情報
    /// </summary>

    [DataContract]
    public class Printer
    {

        /// <summary>
        /// プリンタタイプ
        /// </summary>
        [DataMember(Name = "printer_type")]
        public PrinterType PrinterType { get; set; }

        /// <summary>
        /// IPアドレス
        /// </summary>
        [DataMember(Name = "ip_address")]
        public string IpAddress { get; set; }

        /// <summary>
        /// MACアドレス
        /// </summary>
        [DataMember(Name = "mac_address")]
        public string MacAddress { get; set; }

        /// <summary>
        /// 機器ID
        /// </summary>
        [DataMember(Name = "device_id")]
        public string DeviceId { get; set; }

        /// <summary>
        /// プリンタのモデル名
        /// </summary>
        [DataMember(Name = "model_name")]
        public string ModelName { get; set; }

        /// <summary>
        /// 外部ファームウェアバージョン
        /// </summary>
        [DataMember(Name = "ext_firm_version")]
        public string ExtFirmVersion { get; set; }

        /// <summary>
        /// 内部ファームウェアバージョン
        /// </summary>
        [DataMember(Name = "int_firm_version")]
        public string IntFirmVersion { get; set; }

        /// <summary>
        /// These three runtime properties have no DataMember attribute, so DataContract
        /// serialization leaves them out and they come back at their enum defaults after a round
        /// trip.
        /// </summary>
        public BatteryLevelType CurrentBatteryLevel { get; set; }

        public PrinterConnectionStatus ConnectStatus { get; set; }

        public PowerInfoType PowerInfo { get; set; }

        /// <summary>
        /// SSID
        /// </summary>
        [DataMember(Name = "ssid")]
        public string Ssid { get; set; }

        /// <summary>
        /// Wi-Fiパスワード暗号化ワーク
        /// </summary>
        [DataMember(Name = "password")]
        private string _password { get; set; }
        
        /// <summary>
        /// 登録日
        /// </summary>
        [DataMember(Name = "registration_date")]
        public DateTime RegistrationDate { get; set; }

        /// <summary>
        /// Wi-Fiパスワードの取得・設定
        /// </summary>
        public string Password
        {
            // Each read runs CryptUtils.Decrypt on the stored _password, so no field of this
            // object holds the plain passphrase.
            get
            {
                byte[] param = CryptUtils.GenerateParam(AppInfo.AppInfo.ParamData);
                return CryptUtils.Decrypt(this._password, param);
            }
            // Assigning encrypts the value at once into _password, which is the member written
            // under the "password" name when the object is serialized.
            set
            {
                byte[] param = CryptUtils.GenerateParam(AppInfo.AppInfo.ParamData);
                this._password = CryptUtils.Encrypt(value, param);
            }
        }

    }

    /// <summary>
    /// 印刷結果
    /// </summary>
    public class PrintResult
    {
        /// <summary>
        /// 印刷結果
        /// </summary>
        public PrintResultType Result { get; set; }

        /// <summary>
        /// リトライ不可エラー
        /// </summary>
        public NotReturnableErrorType NotReturnableError { get; set; }

        /// <summary>
        /// 印刷済み枚数
        /// </summary>
        public int PrintedPage { get; set; }

        /// <summary>
        /// 初期化
        /// </summary>
        public void Init()
        {
            // Sets the result back to success, no retry-impossible error and zero printed pages,
            // so the object can be reused for another print.
            this.Result = PrintResultType.Success;
            this.NotReturnableError = NotReturnableErrorType.None;
            this.PrintedPage = 0;
        }

        /// <summary>
        /// 通信エラーのプリンタコンテキスト生成
        /// </summary>
        /// <returns></returns>
        public static PrintResult GeneralError()
        {
            // Only Result is set; NotReturnableError and PrintedPage keep their type defaults.
            return new PrintResult { Result = PrintResultType.GeneralError };
        }
    }

    /// <summary>
    /// プリントイメージレンダラ
    /// </summary>
    public  class PrintImageRenderer
    {
        /// <summary>
        /// RotateImage takes this lock, so concurrent calls on one renderer run one after another;
        /// GetImageSize does not take it.
        /// </summary>
        private object _renderLock = new object();

        /// <summary>
        /// Decodes the whole image with SkiaSharp just to read its pixel width and height, and
        /// disposes the bitmap before returning.
        /// </summary>
        public Size GetImageSize(string filePath)
        {
            if( filePath == null) throw new ArgumentNullException("filePath");
            using (var srcBmp = SKBitmap.Decode(filePath))
            {
                return new Size(srcBmp.Width, srcBmp.Height);
            }
        }

        /// <summary>
        /// 画像を回転させる
        /// https://stackoverflow.com/a/42294323
        /// </summary>
        /// <param name="stream">回転させた後の画像の出力先ストリーム</param>
        /// <param name="filePath">画像ファイル</param>
        /// <param name="angle">回転させる角度</param>
        /// <param name="cancelToken">キャンセル用トークン</param>
        public void RotateImage(Stream stream, string filePath, Angle angle, CancellationToken cancelToken)
        {
            lock (this._renderLock)
            {
                try
                {
                    DebugLog.Start(this);
                    
                    if (filePath == null) throw new ArgumentNullException("filePath");

                    // For quarter turns the destination swaps width and height: a 4000x3000 source
                    // gives a 3000x4000 bitmap, while 0 and 180 degrees keep 4000x3000.
                    using (var srcBmp = SKBitmap.Decode(filePath))
                    using (var dstBmp = (angle == Angle.Rotate90 || angle == Angle.Rotate270) ? new SKBitmap(srcBmp.Height, srcBmp.Width) : new SKBitmap(srcBmp.Width, srcBmp.Height))
                    {
                        using (var dstCanvas = new SKCanvas(dstBmp))
                        {
                            dstCanvas.Clear();

                            switch (angle)
                            {
                                case Angle.Rotate90:
                                    // Translate then rotate maps a source point (x, y) to (H - y,
                                    // x), with H the source height; for a 4000x3000 source, (0, 0)
                                    // lands at (3000, 0), so the left edge becomes the top and the
                                    // picture fills the 3000-wide target.
                                    dstCanvas.Translate(srcBmp.Height, 0);
                                    dstCanvas.RotateDegrees(90);
                                    break;

                                case Angle.Rotate180:
                                    // Rotating about the centre maps (x, y) to about (W - x, H -
                                    // y) inside a bitmap of the same size; the centre point uses
                                    // integer division of the source size.
                                    dstCanvas.RotateDegrees(180, srcBmp.Width / 2, srcBmp.Height / 2);
                                    break;

                                case Angle.Rotate270:
                                    // Maps (x, y) to (y, W - x), with W the source width; for a
                                    // 4000x3000 source, (0, 0) lands at (0, 4000), so the left
                                    // edge becomes the bottom.
                                    dstCanvas.Translate(0, srcBmp.Width);
                                    dstCanvas.RotateDegrees(-90);
                                    break;

                                // Rotate0, and any value not listed above, draws the source
                                // unchanged.
                                default:
                                    break;
                            }

                            dstCanvas.DrawBitmap(srcBmp, new SKPoint());
                        }
                        // Cancellation is checked once, after drawing and before the JPEG encode;
                        // the OperationCanceledException it raises goes through the catch below
                        // like any other error.
                        cancelToken.ThrowIfCancellationRequested();

                        using (var image = SKImage.FromBitmap(dstBmp))
                        {
                            // Encodes at JPEG quality 100 and writes into the caller's stream,
                            // which this method leaves open for the caller to dispose.
                            image.Encode(SKEncodedImageFormat.Jpeg, 100).SaveTo(stream);
                        }
                    }

                    return;
                }
                catch (Exception e)
                {
                    // Logs the error and rethrows it with its original stack; the finally block
                    // logs the end of the call on both the success and the error path.
                    DebugLog.Error(this, e);
                    throw;
                }
                finally
                {
                    DebugLog.End(this);
                }
            }
        }

        /// <summary>
        /// The quarter-turn angles that RotateImage accepts; Rotate90 and Rotate270 are the ones
        /// that swap image width and height.
        /// </summary>
        public enum Angle
        {
            Rotate0,        // 向きから計算した回転角 0
            Rotate90,       // 向きから計算した回転角 90
            Rotate180,      // 向きから計算した回転角 180
            Rotate270,      // 向きから計算した回転角 270
        };

    }
}
