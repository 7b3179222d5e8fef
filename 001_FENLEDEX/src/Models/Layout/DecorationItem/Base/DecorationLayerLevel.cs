namespace FENLEDEX.Models.Layout.DecorationItem.Base
{
    /// <summary>
    /// デコレーション項目の階層
    /// </summary>
    public enum DecorationLayerLevel
    {
        /// <summary>
        /// 手書き（OvercoatClear）
        /// </summary>
        OvercoatClear = 0,

        /// <summary>
        /// QRCode
        /// </summary>
        QrCode = 1,

        /// <summary>
        ///オーバーコート（OvercoatImage）
        /// </summary>
        OvercoatImage = 2,

        /// <summary>
        /// 日付
        /// </summary>
        Date = 3,

        /// <summary>
        /// 内側枠（B2BFrame）
        /// </summary>
        B2BFrame = 4,

        /// <summary>
        /// 画像のデコレーション
        /// </summary>
        DecorationImage = 5,

        /// <summary>
        /// 外側枠
        /// </summary>
        Frame = 6,

        /// <summary>
        /// クロップ画像（ベース画像）
        /// </summary>
        BaseLayout = 7,

        /// <summary>
        /// 四隅
        /// </summary>
        Corner = 8,
    }
}
