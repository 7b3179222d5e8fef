namespace FENLEDEX.Resources.Frame
{
    /// <summary>
    /// 基準枠のタイプ
    /// </summary>
    public enum PaperType
    {
        /// <summary>未指定</summary>
        None,

        /// <summary>小サイズ P</summary>
        P,

        /// <summary>中サイズ L</summary>
        L,

        /// <summary>正方形 C</summary>
        C,

        /// <summary>特殊サイズ S</summary>
        S,
    }
}
