using System;
using System.Text;
using ZXing.QrCode.Internal;
using ZXing.QrCode;

namespace FENLEDEX.Models.Renderer {
	/// <summary>
	/// QrCodeレンダリング ユーティリティ
	/// </summary>
	public static class QrCodeRendererUtils {
		/// <summary>
		/// QrCodeEncodingOptionsを生成する
		/// </summary>
		/// <param name="imageSize">縦横比=1固定  - NULL時は指定無し</param>
		/// <returns>QrCodeEncodingOptions</returns>
		public static QrCodeEncodingOptions CreateQrCodeEncodingOptions(int? imageSize = null) {
			// Margin 0 means no quiet zone is added; each unit would add one pixel of white
			// border.
			QrCodeEncodingOptions options = new QrCodeEncodingOptions {
				Margin = 0,														// 明示的に空白を入れる必要はない - ここで指定した数×１ピクセル分の白い空白が表示される
				GS1Format = false,												// QRコードリーダーの規格　多分変えても問題ない
				ErrorCorrection = ErrorCorrectionLevel.M,                       // QRコードの演算単位 - パラメータ説明 L < M < Q < H　この数値が上がるほどQRコードの演算量が増える
				CharacterSet = "UTF-8",                                         // QRコードの文字コード
				DisableECI = false,												// 日本語対応が必要かどうか Trueで対応不要  QRコードのエンコードとして日本語が含まれる場合は必ずFalseとする必要がある
				PureBarcode = false,											// 二次元バーコードの場合false QRコードは二次元バーコードなのでfalse
			};

			// 二次元バーコードの場合は縦横の長さを等しくする必要がある。 nullの場合は縦横の長さを指定しない
			if (null != imageSize) {
				// QR codes are square, so one size sets both width and height.
				options.Width = (int)imageSize;
				options.Height = (int)imageSize;
			}

			return options;
		}

		/// <summary>
		/// 指定文字列のVersionを取得する 
		/// </summary>
		/// <param name="content">QRコード化する文字列</param>
		/// <returns>QRコードのVersion</returns>
		public static int GetDimensionForVersion(string content) {
			// Returns 0 for null or empty content instead of encoding.
			int dimensionForVersion = 0;
			if (!String.IsNullOrEmpty(content)) {
				var tmpOption = CreateQrCodeEncodingOptions(null);
				// Encodes with the same hints as rendering so the module count matches; content
				// too long for any version makes the encoder throw.
				dimensionForVersion = ZXing.QrCode.Internal.Encoder.encode(content, (ErrorCorrectionLevel)tmpOption.Hints[ZXing.EncodeHintType.ERROR_CORRECTION], tmpOption.Hints).Version.DimensionForVersion;
			}

			return dimensionForVersion;
		}
	}
}
