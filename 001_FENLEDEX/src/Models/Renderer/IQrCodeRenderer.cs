using System.IO;
using Xamarin.Forms;

namespace FENLEDEX.Models.Renderer
{
    /// <summary>
    /// QRコード イメージ生成インターフェース
    /// </summary>
    public interface IQrCodeRenderer
    {
        /// <summary>
        /// テキストからQRコード イメージ生成
        /// </summary>
        /// <param name="text">テキスト</param>
        /// <param name="imageSize">出力するQRコードのサイズ [px]</param>
        /// <param name="qrCodeImageStream">ストリーム</param>
        void DrawQrCode(out Stream qrCodeImageStream, string text, int imageSize);
    }
}
