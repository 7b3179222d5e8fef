using System.IO;
using Xamarin.Forms;
using static FENLEDEX.Models.Renderer.TextAttribute;

namespace FENLEDEX.Models.Renderer
{   
    /// <summary>
    /// 文字画像レンダリングインターフェース
    /// </summary>
    public interface ITextRenderer
    {
        /// <summary>
        /// テキスト表示エリアのサイズを取得する
        /// </summary>
        /// <param name="text">テキスト</param>
        /// <param name="fontSize">フォントサイズ</param>
        /// <param name="attribute">文字属性</param>
        /// <returns>テキスト表示エリアのサイズ</returns>
        Size GetTextSize(string text, float fontSize, TextAttribute attribute);

        /// <summary>
        /// テキストの上下左右の余白サイズを取得する
        /// </summary>
        /// <param name="fontSize">フォントサイズ</param>
        /// <param name="attribute">文字属性</param>
        /// <returns>テキスト余白サイズ</returns>
        Thickness GetTextMargin(float fontSize, TextAttribute attribute);

        /// <summary>
        /// テキストから文字画像をレンダリング
        /// </summary>
        /// <param name="text">テキスト</param>
        /// <param name="fontSize">フォントサイズ</param>
        /// <param name="attribute">文字属性</param>
        /// <returns>レンダリングした時の品質情報 [dpi]</returns>
        Size DrawText(out Stream textImageStream, string text, float fontSize, TextAttribute attribute);
    }
}
