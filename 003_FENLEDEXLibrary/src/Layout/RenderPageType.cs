namespace FENLEDEX.Library.Layout
{
    /// <summary>
    /// Explicit values keep the numbering stable if members are reordered.
    /// </summary>
    public enum RenderPageType
    {
        /// <summary>プリント画像表示用</summary>
        PrintImage = 0,
        /// <summary>プリント画像保存用</summary>
        SaveImage = 1,
        /// <summary>プリント用紙作成用</summary>
        PaperImage = 2,
    }
}
