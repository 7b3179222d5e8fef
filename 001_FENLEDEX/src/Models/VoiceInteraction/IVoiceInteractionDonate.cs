namespace FENLEDEX.Models.VoiceInteraction
{
    /// <summary>
    /// VoiceInteractionのintent通知
    /// </summary>
    public interface IVoiceInteractionDonate
    {
        
        /// <summary>
        /// 印刷カテゴリなしの通常印刷通知を行う。
        /// </summary>
        /// <param name="identifier">voice Assistantごとに決めた通知識別情報</param>
        void DonatePrintRecentPhotosIntent(string identifier);
    }

}
