namespace FENLEDEX.Models.Renderer
{
    /// <summary>
    /// フォント種別
    /// </summary>
    public enum FontKind
    {
        Sanserif,   // サンセリフ
        Monospace,  // モノスペース
        Cursive,     // 筆記体
        /// <summary>
        /// Verdana names a specific typeface, while the others name generic families.
        /// </summary>
        Verdana,

        // Other spellings used by the platform renderer
        SansSerif = Sanserif,
        Fantasy = Verdana,
    }
}
