/*
 * Chooses the render target with explicit values 0 to 2. Approximate, Print and P are aliases of
 * PrintImage, so all of them equal 0.
 */
namespace FENLEDEX.Library.Layout
{
    public enum RenderPageType
    {
        /// <summary>プリント画像表示用</summary>
        PrintImage = 0,
        /// <summary>プリント画像保存用</summary>
        SaveImage = 1,
        /// <summary>プリント用紙作成用</summary>
        PaperImage = 2,
        /// <summary>プレビュー表示用 (近似的な拡大縮小): プリント画像表示と同じ描き方</summary>
        Approximate = PrintImage,
        /// <summary>プリント画像作成用</summary>
        Print = PrintImage,
        P = PrintImage,
    }
}
