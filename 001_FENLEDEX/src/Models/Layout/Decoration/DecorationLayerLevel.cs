namespace FENLEDEX.Models.Layout.Decoration
{
    /// <summary>
    /// デコレーションの描画順
    /// 下の行ほどレイヤーが大きいため、手前に描画される
    /// </summary>
    public enum DecorationLayerLevel
    {
        /// <summary>オーバーコート</summary>
        Overcoat,

        /// <summary>日付</summary>
        Date,

        /// <summary>B2Bフレーム(未使用)</summary>
        B2BFrame,

        /// <summary>日付以外のデコレーション画像(画像のアップロード、指キャン等)</summary>
        DecorationImage,

        /// <summary>フレーム</summary>
        Frame,

        /// <summary>原稿または背景</summary>
        BaseLayout
    }
}
