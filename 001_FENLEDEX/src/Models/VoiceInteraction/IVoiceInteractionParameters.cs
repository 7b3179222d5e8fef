using FENLEDEX.Library.PrintCapabilities;

namespace FENLEDEX.Models.VoiceInteraction
{
    /// <summary>
    /// VoiceInteractionの抽出条件取得
    /// </summary>
    public interface IVoiceInteractionParameters
    {
        /// <summary>
        /// intent種別を取得する
        /// </summary>
        /// <returns>intent種別</returns>
        VoiceInteractionIntentType GetIntentType();

        /// <summary>
        /// カレンダーレイヤーを取得する
        /// </summary>
        /// <returns>カレンダーレイヤー</returns>
        LayoutCategory GetLayoutCategory();
    }

    /// <summary>
    /// VoiceInteractionから起動する場合のintent種別
    /// </summary>
    public enum VoiceInteractionIntentType
    {

        /// <summary>写真印刷</summary>
        PrintPhotos = 1,

        /// <summary>最近使った項目の印刷</summary>
        PrintRecentPhotos = 2,

        /// <summary>説明書表示</summary>
        OpenPrinterManual = 3,

        /// <summary>写真印刷（プラットフォーム側の別名）</summary>
        PrintPage = PrintPhotos,
    }

}
