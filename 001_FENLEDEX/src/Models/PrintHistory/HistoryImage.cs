/*
 * Holds the stored file path, size, layout rectangles and print settings of one print-history
 * image, and rebuilds its preview from them. LoadImage opens the saved file at Path, and the sized
 * overload hands back that same stream. LoadPreviewImage draws that file onto a white canvas the
 * size of PaperSize, lays an optional overcoat image from embedded resources over it, placed by
 * printer type, and encodes the result as JPEG. The caller owns every returned stream and must
 * dispose it.
 */
using System;
using System.Drawing;
using System.IO;
using System.Reflection;
using Newtonsoft.Json;
using SkiaSharp;
using FENLEDEX.Library.Common;
using FENLEDEX.Library.Constants;
using FENLEDEX.Library.Log;
using FENLEDEX.Library.PrintCapabilities;
using FENLEDEX.Models.FileAccess;


namespace FENLEDEX.Models.PrintHistory {
	public class HistoryImage : IBaseImage {
		public const int ThumbnailSize = 200;

		/// <summary>
		/// Imageにアクセスする際に使用するGID
		/// </summary>
		public string Id { get; set; }

		/// <summary>
		/// Image作成時にセットしたID
		/// </summary>
		public string Path { get; set; }

		/// <summary>
		/// 当ディレクトリに保存しているImageのファイルサイズ
		/// </summary>
		public long ImageSize { get; set; }

		/// <summary>
		/// JSONでシリアライズされたHistoryImageがセーブされているパス
		/// </summary>
		public string JSONPath { get; set; }

		/// <summary>
		/// 画像の横幅
		/// </summary>
		public int Width { get; set; }

		/// <summary>
		/// 画像の縦幅
		/// </summary>
		public int Height { get; set; }

		/// <summary>
		/// 画像の向き
		/// </summary>
		public ExifOrientation Orientation { get; set; }

		/// <summary>
		/// オーバーコートの画像のルート
		/// </summary>
		public string OverCoartImagePath { get; set; }

		/// <summary>
		/// オーバーコートの画像のサイズ
		/// </summary>
		public Size CPOvercoatImageSize { get; set; }

		/// <summary>
		/// 描画するクリップ領域
		/// </summary>
		public RectangleF DrawPaperClipRect { get; set; }


		/// <summary>
		/// プロパティに代入されたsizeに指定した画像を出力する
		/// </summary>
		/// <value>The decoration rect.</value>
		public RectangleF DecorationRect { get; set; }

		/// <summary>
		/// 印刷の用紙サイズ
		/// </summary>
		public SizeF PaperSize { get; set; }


		/// <summary>
		/// プリント設定
		/// </summary>
		public System.Collections.Generic.IReadOnlyDictionary<AttributeKey, string> PrintSettingAttributes { get; set; }

		/// <summary>
		/// 写真撮影日
		/// </summary>
		public DateTime? DateTimeOriginal { get; }

		/// <summary>
		/// StreamからImageを生成
		/// Dispose忘れに注意　呼び出し元もしくは呼び出し先で実施してください
		/// </summary>
		/// <returns>Image</returns>
		public Stream LoadImage() {
			try {
				return FileEx.ReadFile(Path);
			} catch (Exception ex) {
				// Errors are logged with this instance and rethrown, so callers still see the
				// original exception.
				DebugLog.Error(this, ex);
				throw;
			}
		}

		/// <summary>
		/// StreamからImageを生成
		/// Dispose忘れに注意　呼び出し元もしくは呼び出し先で実施してください
		/// </summary>
		/// <returns>Image</returns>
		/// <param name="targetSize">プリントサイズ</param>
		/// <param name="isReflectScreenScale">端末の拡大率を適用するかのフラグ</param>
		public Stream LoadImage(Size targetSize, bool isReflectScreenScale = true) {
			// Returns the stored file unchanged through LoadImage().
			return LoadImage();
		}

		/// <summary>
		/// 保存している画像を、デバイスのスクリーン解像度に合わせてリサイズして返却する
		/// </summary>
		/// <returns>デバイスのスクリーン解像度に合わせてリサイズされた画像のイメージファイル</returns>
		public Stream LoadPreviewImage() {
			// Stays null if any drawing or encoding step throws, and that null is what the caller
			// then receives.
			Stream resizedDocumentFileStream = null;

			try {
				// PaperSize is truncated to whole pixels, e.g. 1200.9 x 1800.4 gives a 1200 x 1800
				// canvas.
				using(SKBitmap tempBitmap = new SKBitmap((int)PaperSize.Width, (int)PaperSize.Height, false))
				using (SKCanvas tempCanvas = new SKCanvas(tempBitmap)) {
					tempCanvas.Clear(SKColors.White);

					using(var dataStream = LoadImage())
					using (SKBitmap documentFileBitmap = SKBitmap.Decode(dataStream)){
						// Only the X and Y of DrawPaperClipRect are used; the image is drawn at
						// its own pixel size, not scaled.
						tempCanvas.DrawBitmap(documentFileBitmap, new SKPoint(DrawPaperClipRect.X, DrawPaperClipRect.Y), null);
					}
					// オーバーコート
					if (!string.IsNullOrEmpty(OverCoartImagePath)) {
						// OverCoartImagePath names an embedded resource in this type's assembly,
						// not a file on disk.
						using (var overCoatImageStream = GetType().GetTypeInfo().Assembly.GetManifestResourceStream(OverCoartImagePath))
						using (SKBitmap overCoatAndBorderImageBitmap = SKBitmap.Decode(overCoatImageStream)) {
							if(App.ApplicationCurrentDataModel.PrinterDataModel.CurrentPrinterType == PrinterTypeConstans.PrinterType.SeriesCP) {
								// Centers the overcoat on the paper, e.g. paper 1200 x 1800 with a
								// 1100 x 1700 overcoat gives (50, 50).
								float drawPointX = (PaperSize.Width - CPOvercoatImageSize.Width) / 2F;
								float drawPointY = (PaperSize.Height - CPOvercoatImageSize.Height) / 2F;

								tempCanvas.DrawBitmap(overCoatAndBorderImageBitmap, new SKPoint(drawPointX, drawPointY), null);
							} else {
								// Other printer types place the overcoat at the DecorationRect
								// origin, at its own pixel size.
								tempCanvas.DrawBitmap(overCoatAndBorderImageBitmap, new SKPoint(DecorationRect.X, DecorationRect.Y), null);
							}
						}
					}

					using (var image = SKImage.FromBitmap(tempBitmap)){
						resizedDocumentFileStream = image.Encode(SKEncodedImageFormat.Jpeg, 100).AsStream();
					}

				}
			} catch (Exception ex) {
				// The exception is logged and swallowed, so failure shows up only as a null
				// return.
				DebugLog.Error(this, ex);
			}

			return resizedDocumentFileStream;
		}

	}
}
