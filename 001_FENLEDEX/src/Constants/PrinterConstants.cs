/*
 * Groups printer-related constants: the printer address setting, plus enums for status, power
 * source, battery level and connection state, and for the results of printing, firmware update and
 * setting changes. Several enums give one value two names, which shifts the numbering of the
 * members that follow.
 */
namespace FENLEDEX.Constants
{
    public static class PrinterConstants
    {
        /// <summary>
        /// Because the field is static readonly, AddressSettings.Get is called once, when the class
        /// is first initialized, and the value then stays fixed for the rest of the process.
        /// </summary>
        public static readonly string PrinterIPAddress = AddressSettings.Get("FENLEDEX_PRINTER_ADDRESS", "192.168.0.1");

        /// <summary>
        /// Connectionless printer status byte (CPNPConnectless.PrinterStatus).
        /// </summary>
        public enum PrinterStatus
        {
            Online = 0x01,
            Printing = 0x02,
        }

        /// <summary>
        /// Power source of the printer, as PrinterData.PowerInfo holds it.
        /// </summary>
        public static class PrinterPower
        {
            /// <summary>
            /// External equals AdapterPowered, whose aliases Adapter and AcAdapter share the value
            /// 0, so a comparison against External matches all three names.
            /// </summary>
            public const PowerInfoType External = PowerInfoType.AdapterPowered;
        }

        public enum PrintResultType
        {
            Success,                            // サーバーから終了の折り返しがきたとき
            /// <summary>
            /// Continue shares 0 with Success, so the two cannot be told apart at run time, and
            /// LocalNetworkDenied gets 1.
            /// </summary>
            Continue = Success,                 // 印刷中（まだ終了していない）
            LocalNetworkDenied,
            Disconnected,                       // 通信が切れたとき
            ConnectToWifiFailed,                // Wifi接続に失敗したとき
            ConnectToWifiCanceled,              // Wifi接続をキャンセルしたとき
            Cancel,                             // 印刷面でキャンセルしたとき
            LowBatteryEnd,                      // 低電圧で終了するとき
            BackgroundEnd,                      // エラー以外が原因でバックグランド移行に移行して失敗したとき
            BackgroundErrorEnd,                 // バックグランド移行によるエラー以外のエラー終了時
            NotReturnableErrorEnd,              // エラー要因が印刷画面で復帰出来ないとき
            BusyEnd,                            // ウイルスセキュリティ中であるとき
            GeneralError,                       // なにかのエラーが発生して終了するとき
        };

        public enum NotReturnableErrorType
        {
            None,
            PaperJam,
            InkAbnormal,
            Cmd,
            Decode,
            Battery,
            FirmFile,
            Other,
            Undefined,     // 未実装（サーバーから識別できない未知のエラー）
        };

        public enum BatteryLevelType
        {
            None,
            LevelUnknown,
            /// <summary>
            /// Level0 is 2, since None and LevelUnknown take 0 and 1, and Level3 is 5; a raw
            /// battery level number therefore cannot be cast to this type directly.
            /// </summary>
            Level0,
            Level1,
            Level2,
            Level3,
            Level4,
        }

        public enum PowerInfoType
        {
            AdapterPowered,
            Adapter = AdapterPowered,
            AcAdapter = AdapterPowered,
            BatteryPowered, // from battery
            VBUSPPowered,
        };

        public enum PrinterConnectionStatus
        {
            /// <summary>
            /// Numbering starts at 1, so None is 4 and the default value 0 matches no member.
            /// </summary>
            Idle = 1,
            Busy,
            Error,
            None,
        }

        public enum FirmupResultType
        {
            Success,                // サーバーから終了の折り返しがきたとき
            Ok = Success,
            LocalNetworkDenied,
            Disconnected,           // 通信が切れたとき
            Cancel,                 // アップデート画面でキャンセルしたとき
            BatteryError,           // 低電圧エラー
            FirmFileError,          // ファームファイルエラー
            NotRequiredFirmupError, // ファームが最新バージョンのため送信しないエラー
            Busy,
            GeneralError,           // なにかのエラーが発生して終了するとき
        };

        public enum ChangeSettingResultType
        {
            /// <summary>
            /// This enum has no LocalNetworkDenied, so Disconnected is 1 here but 2 in
            /// FirmupResultType; convert between the two by name, not by number.
            /// </summary>
            Success,                // サーバーから終了の折り返しがきたとき
            Disconnected,           // 通信が切れたとき
            Cancel,                 // アップデート画面でキャンセルしたとき
            Busy,
            BatteryError,           // 低電圧エラー
            GeneralError,           // なにかのエラーが発生して終了するとき
        };
    }
}
