/*
 * Holds the keys and the fixed values used in navigation parameters. RequestParameters lists the
 * keys, and the nested Mode and FirmupMode classes list the values allowed for those keys.
 */
namespace FENLEDEX.Constants
{
    /// <summary>
    /// 画面遷移パラメータのキーと値
    /// </summary>
    public static class NavigationConstants
    {
        /// <summary>
        /// 遷移パラメータのキー
        /// </summary>
        public static class RequestParameters
        {
            public const string Mode = "Mode";
            public const string FirmupMode = "FirmupMode";
            public const string Level = "Level";
        }

        /// <summary>
        /// Mode の値
        /// </summary>
        public static class Mode
        {
            public const string AppIntroduction = "AppIntroduction";
        }

        /// <summary>
        /// FirmupMode の値
        /// </summary>
        public static class FirmupMode
        {
            /// <summary>
            /// This is the value for the FirmupMode key. Level has no fixed values declared here.
            /// </summary>
            public const string ManualUpdate = "ManualUpdate";
        }
    }
}
