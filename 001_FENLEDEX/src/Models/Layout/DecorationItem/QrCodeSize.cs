namespace FENLEDEX.Models.Layout.DecorationItem
{
    /// <summary>
    /// QRCodeのサイズ
    /// </summary>
    public enum QrCodeSize
    {
        /// <summary>
        /// 階層レベル1
        /// </summary>
        Small = 0,

        /// <summary>
        /// 階層レベル2
        /// </summary>
        Middle = 1,

        /// <summary>
        /// 階層レベル3
        /// </summary>
        Large = 2,

        /// <summary>
        /// 階層レベル4
        /// </summary>
        Oversize = 3,
    }
}
