namespace FENLEDEX.Models.Renderer
{
    /// <summary>
    /// フォント揃え位置
    /// </summary>
    public enum FontAlign
    {
        /// <summary>
        /// AlignLeft is the zero value, so an unset alignment means left.
        /// </summary>
        AlignLeft,      // 左揃え
        AlignCenter,    // 中央揃え
        AlignRight,     // 右揃え

        // Other spellings used by the platform renderer
        Left = AlignLeft,
        Center = AlignCenter,
        Right = AlignRight,
    }
}
