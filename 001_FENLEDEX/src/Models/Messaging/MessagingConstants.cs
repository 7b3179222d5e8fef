/*
 * Holds string constants for messaging: a push-notification channel ID and a key for opening a URL
 * in an external browser.
 */
namespace FENLEDEX.Models.Messaging
{
    public class MessagingConstants
    {
        /// <summary>
        /// Push通知の「重要度（高）」のチャネルID（プラグインが作成したもの）
        /// </summary>
        public const string Messaging_ChannelID_General_Push_Importance_High = "General_Push_Importance_High";
        /// <summary>
        /// 外部のブラウザによるURL起動
        /// </summary>
        public const string Messaging_OpenExternalBrowserURL = "OpenExternalBrowserURL";
    }
}
