/*
 * Groups the printer-related enumerations: model type, battery level, result codes for setting
 * changes, firmware updates and printing, unrecoverable error kinds, power source and connection
 * status.
 */
namespace FENLEDEX.Constants
{
    public static class PrinterConstatns
    {
        /// <summary>
        /// Unknown is the first member, so a default value of this enum is Unknown.
        /// </summary>
        public enum PrinterType
        {
            /// <summary>プリンタータイプ不明</summary>
            Unknown,

            /// <summary>CP</summary>
            CP,

            /// <summary>QX10</summary>
            QX10
        }

        /// <summary>
        /// None and LevelUnknown come before the numbered levels, so Level0 has the underlying
        /// value 2, not 0.
        /// </summary>
        public enum BatteryLevelType
        {
            /// <summary>None</summary>
            None,

            /// <summary>Unknown</summary>
            LevelUnknown,

            /// <summary>0</summary>
            Level0,

            /// <summary>1</summary>
            Level1,

            /// <summary>2</summary>
            Level2,

            /// <summary>3</summary>
            Level3,
        }

        /// <summary>
        /// Success is 0, so a default value of this enum reads as success.
        /// </summary>
        public enum ChangeSettingResultType
        {
            /// <summary>成功</summary>
            Success,

            /// <summary>切断</summary>
            Disconnected,

            /// <summary>キャンセル</summary>
            Cancel,

            /// <summary>Busyエラー</summary>
            Busy,

            /// <summary>バッテリーエラー</summary>
            BatteryError,

            /// <summary>その他のエラー</summary>
            GeneralError
        }

        /// <summary>
        /// Starts with the same codes as ChangeSettingResultType but has no Busy member, so numbers
        /// differ from BatteryError onward: BatteryError is 3 here and 4 there.
        /// </summary>
        public enum FirmupResultType
        {
            /// <summary>成功</summary>
            Success,

            /// <summary>切断</summary>
            Disconnected,

            /// <summary>キャンセル</summary>
            Cancel,

            /// <summary>バッテリーエラー</summary>
            BatteryError,

            /// <summary>指定ファイルエラー</summary>
            FirmFileError,

            /// <summary>その他のエラー</summary>
            GeneralError
        }

        /// <summary>
        /// None marks the absence of an error and is the default value.
        /// </summary>
        public enum NotReturnableErrorType
        {
            None,

            /// <summary>紙詰まり</summary>
            PaperJam,

            /// <summary>異物</summary>
            InkAbnormal,

            /// <summary>コマンド異常</summary>
            Cmd,

            /// <summary>Decode異常</summary>
            Decode,

            /// <summary>バッテリー低下</summary>
            Battery,

            /// <summary>フレン異常</summary>
            FirmFile,

            /// <summary>
            /// その他
            /// </summary>
            Other
        }

        /// <summary>
        /// Unknown is pinned to 0, and the other members follow as 1 and 2.
        /// </summary>
        public enum PowerInfoType
        {
            /// <summary>不明</summary>
            Unknown = 0,

            /// <summary>バッテリー駆動</summary>
            BatteryPowered,

            /// <summary>USBバス駆動</summary>
            VBUSPPowered
        }

        /// <summary>
        /// Success is 0, so a default value reads as success. The numbers do not line up with the
        /// other result enums: GeneralError is 8 here but 5 in the setting and firmware results.
        /// </summary>
        public enum PrintResultType
        {
            /// <summary>成功</summary>
            Success,

            /// <summary>切断</summary>
            Disconnected,

            /// <summary>キャンセル</summary>
            Cancel,

            /// <summary>バッテリー低下による印刷終了</summary>
            LowBatteryEnd,

            /// <summary>バックグラウンドによる印刷終了</summary>
            BackgroundEnd,

            /// <summary>バックグラウンド異常による印刷終了</summary>
            BackgroundErrorEnd,

            /// <summary>プリンター異常による印刷終了</summary>
            NotReturnableErrorEnd,

            /// <summary>Busyによる印刷終了</summary>
            BusyEnd,

            /// <summary>その他のエラー</summary>
            GeneralError
        }

        /// <summary>
        /// Numbered from 1, so a zero-initialized value matches no member; None is 4.
        /// </summary>
        public enum PrinterConnectionStatus
        {
            /// <summary>アイドル状態</summary>
            Idle = 1,
            /// <summary>ビジー状態</summary>
            Busy = 2,
            /// <summary>エラー状態</summary>
            Error = 3,
            /// <summary>不明な状態(印刷できない状態)</summary>
            None = 4
        }
    }
}
