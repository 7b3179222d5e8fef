namespace FENLEDEX.Library.PrintCapabilities
{
    /// <summary>
    /// オーバーコートの色
    /// </summary>
    public enum OvercoatColorType
    {
        /// <summary>
        /// No colour: the plain (matte) overcoat.
        /// </summary>
        None,
        WHITE,
        COLOR,

        NONE = None,
        MATTE = None,
        OvercoatLuster = None,
        OvercoatGlossyWhite = WHITE,
        OvercoatGlossyBlack = COLOR,
    }
}
