namespace FENLEDEX.Models.Renderer
{
    /// <summary>
    /// フォントスタイル
    /// </summary>
    public enum FontStyle
    {
        /// <summary>
        /// Normal is the zero value, so an unset style means Normal.
        /// </summary>
        Normal,         // 標準
        Bold,           //太字
        Italic,         // 斜体
        BoldItalic,     // 太字斜体

        // Other spelling used by the platform renderer
        Bolditalic = BoldItalic,
    }
}
