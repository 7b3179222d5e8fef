/*
 * Shared base for operations that talk CPNP to a SELPHY printer. It holds one PrinterStatus
 * instance, a cancel source and a status callback, all set up by derived classes, and turns each
 * raw CPNP status report into the app's status, error and battery enums. Both UpdatePrinterStatus
 * overloads write into that single PrinterStatus and then pass the same object to the callback, so
 * a receiver that keeps the reference sees later changes. WaitStartPrint blocks its calling thread
 * with sleeps until the printer asks for data. The conversion methods are plain lookups over hex
 * codes, and any code they don't list falls to a default: Printing, None or LevelUnknown.
 */
using System;
using System.Threading;
using FENLEDEX.Constants;
using FENLEDEX.Library.Log;
using FENLEDEX.Models.Printer.PrinterProtocol.CPNP;
using static FENLEDEX.Models.Printer.PrinterStatus;
namespace FENLEDEX.Models.Printer
{
    /// <summary>
    /// SELPHY QX10への印刷と設定変更の共通処理
    /// </summary>
    public class BasePrintSendOperation
    {
        /// <summary>
        /// プリンタの状態
        /// </summary>
        protected PrinterStatus _printerStatus = new PrinterStatus();

        /// <summary>
        /// キャンセルトークン
        /// </summary>
        protected CancellationTokenSource _cancelSource;

        /// <summary>
        /// プリンターの状態変化のコールバック
        /// </summary>
        protected Action<PrinterStatus> _changeStatusCallback;

        /// <summary>
        /// バックグランド動作
        /// </summary>
        public bool IsBackground { get; set; }

        /// <summary>
        /// プリント開始要求まで待機する
        /// </summary>
        /// <param name="trans">通信</param>
        /// <param name="cancelToken">キャンセルトークン</param>
        protected void WaitStartPrint(ICPNPTrans trans, CancellationToken cancelToken)
        {
            // Polls about every 500 ms until the printer reports DataRequest 0x10000 with
            // IsReceived. A null status aborts with PrinterException, and cancel is checked every 100
            // ms.
            CPNPConnected connected = null;
            // 印刷開始要求
            connected = trans.GetStatus();
            // The loop has no overall time limit: it ends only when the start request arrives,
            // when a status comes back null, or when cancellation is requested.
            while (true)
            {
                cancelToken.ThrowIfCancellationRequested();
                connected = trans.GetStatus();
                if (connected == null)
                {
                    // A null status is treated as a lost connection and reaches the caller as a
                    // PrinterException.
                    throw new PrinterException("connection error (2)");
                }
                if (connected.IsReceived && connected.DataRequest == 0x10000)
                {
                    DebugLog.Info(this, "Request start print");
                    break;
                }
                for (int i = 0; i < 5; ++i)
                {
                    cancelToken.ThrowIfCancellationRequested();
                    Thread.Sleep(100);
                }
            }
        }

        /// <summary>
        /// プリントステータス変化通知
        /// </summary>
        protected void ChangeStatusNotify()
        {
            // Runs on whichever thread makes the update and passes the shared status object, not a
            // copy; when no callback is set, the update is silent.
            this._changeStatusCallback?.Invoke(this._printerStatus);
        }

        /// <summary>
        /// 印刷状態の初期化
        /// </summary>
        protected void InitPrinterStatus()
        {
            this._printerStatus.Init(0);
        }

        /// <summary>
        /// 印刷状態を更新します。
        /// </summary>
        /// <param name="status">状態</param>
        /// <param name="currentPage">印刷枚数</param>
        /// <param name="totalPage">印刷全体枚数</param>
        protected void UpdatePrinterStatus(StatusType status, int currentPage = 0, int totalPage = 0)
        {
            // Used for stages the app drives itself. The page arguments default to 0, so calling
            // UpdatePrinterStatus(status) alone also resets SendingDataPageNum and TotalPageNum to
            // 0; sending page 2 of 5 would be UpdatePrinterStatus(status, 2, 5).
            this._printerStatus.Status = status;
            this._printerStatus.SendingDataPageNum = currentPage;
            this._printerStatus.TotalPageNum = totalPage;
            
            this.ChangeStatusNotify();
        }

        /// <summary>
        /// 印刷状態を更新します。
        /// </summary>
        /// <param name="connected">ステータス情報</param>
        protected void UpdatePrinterStatus(CPNPConnected connected)
        {
            // Built from a printer report: status, retry-possible error and battery are
            // overwritten, while the page counters set by the other overload are kept.
            this._printerStatus.Status = ConnectedToStatus(connected);
            // Only these three error-like paused states carry an error detail; every other status
            // clears it to None, so an old error stops showing once the printer recovers.
            if (this._printerStatus.Status == StatusType.ReturnableError ||
                this._printerStatus.Status == StatusType.ErrorPausing || 
                this._printerStatus.Status == StatusType.ResumeWaiting)
            {
                // The detail comes from connected.Error, not from ErrorType; a code missing from
                // the table gives None even while the status is an error.
                this._printerStatus.ReturnableError = CPNPErrorToReturnableError(connected.Error);
            }
            else
            {
                this._printerStatus.ReturnableError = ReturnableErrorType.None;
            }

            // Battery level is refreshed on every report, whatever the status.
            this._printerStatus.BatteryLevel = CPNPBatteryToBatteryLevel(connected.BatteryLevel);

            this.ChangeStatusNotify();
        }

        /// <summary>
        /// CPNPのステータスから印刷のステータスへ変換
        /// </summary>
        /// <param name="connected">ステータス情報</param>
        /// <returns>印刷ステータス</returns>
        protected StatusType ConnectedToStatus(CPNPConnected connected)
        {
            // The two pause statuses are checked before ErrorType, so DeviceStatus 0xFF0C wins
            // even when ErrorType reports an error. Any ErrorType not listed below, and an
            // ErrorType of 0 with an ordinary DeviceStatus, leave the result at Printing.
            StatusType ret = StatusType.Printing;
            
            // エラー中の一時停止
            if (connected.DeviceStatus == 0xFF0C) return  StatusType.ErrorPausing;
            // レジューム待機
            if (connected.DeviceStatus == 0xFF0D) return  StatusType.ResumeWaiting;

            switch (connected.ErrorType)
            {
                // エラー無し
                case 0:
                    // With no error, DeviceStatus decides in this order: 0x201 or 0x202 gives
                    // Firmup, 0xFF10 gives ReturnableError, and a heat-wait code gives
                    // HeatWaiting. For example, ErrorType 0 with DeviceStatus 0xFF04 yields
                    // HeatWaiting.
                    if (connected.DeviceStatus == 0x201 ||
                        connected.DeviceStatus == 0x202)
                    {
                        ret = StatusType.Firmup;
                    }
                    else if (connected.DeviceStatus == 0xFF10)
                    {
                        ret = StatusType.ReturnableError;
                    }
                    else if (IsHeatWaiting(connected.DeviceStatus))
                    {
                        ret = StatusType.HeatWaiting;
                    }
                    break;
                case 0x10000:       // プリンタエラー
                    ret = StatusType.ReturnableError;
                    break;
                case 0x40000:       // 電池切れ
                    ret = StatusType.LowBattery;
                    break;
                case 0xFF0000:      // リトライ不可エラー
                    ret = StatusType.NotReturnableError;
                    break;
            }
            return ret;
        }

        /// <summary>
        /// CPNPエラーからリトライ可能エラーへ変換
        /// </summary>
        /// <param name="cpnpError">CPNPエラー</param>
        /// <returns>リトライ可能エラー</returns>
        protected ReturnableErrorType CPNPErrorToReturnableError(long cpnpError)
        {
            // Codes absent from this table return None, including the ones
            // CPNPErrorToNotReturnableError handles.
            ReturnableErrorType ret = ReturnableErrorType.None;
            switch (cpnpError)
            {
                case 0x10A:
                    ret = ReturnableErrorType.PaperPickWait;
                    break;
                case 0x10101:
                    ret = ReturnableErrorType.PaperNotSet;
                    break;
                case 0x10107:
                    ret = ReturnableErrorType.PaperAbnormal;
                    break;
                case 0x1010B:
                    ret = ReturnableErrorType.PaperFeedSensor;
                    break;
                case 0x10109:
                    ret = ReturnableErrorType.CoverOpen;
                    break;
                case 0x10201:
                    ret = ReturnableErrorType.InkEnd;
                    break;
                case 0x10202:
                    ret = ReturnableErrorType.NoInkCassette;
                    break;
                case 0x10205:
                    ret = ReturnableErrorType.UnknownInkCassette;
                    break;
            }

            return ret;
        }

        /// <summary>
        /// CPNPエラーからリトライ不可エラーへ変換
        /// </summary>
        /// <param name="cpnpError">CPNPエラー</param>
        /// <returns>リトライ不可エラー</returns>
        protected PrinterConstants.NotReturnableErrorType CPNPErrorToNotReturnableError(long cpnpError)
        {
            // Same lookup style for errors that cannot be retried; any code that is not listed
            // returns None.
            PrinterConstants.NotReturnableErrorType ret = PrinterConstants.NotReturnableErrorType.None;

            switch (cpnpError)
            {
                case 0xFF0104:
                    ret = PrinterConstants.NotReturnableErrorType.PaperJam;
                    break;
                case 0xFF0206:
                    ret = PrinterConstants.NotReturnableErrorType.InkAbnormal;
                    break;
                case 0xFFFF00:
                    ret = PrinterConstants.NotReturnableErrorType.Other;
                    break;
                case 0xFFFF04:
                    ret = PrinterConstants.NotReturnableErrorType.Cmd;
                    break;
                case 0xFFFF05:
                    ret = PrinterConstants.NotReturnableErrorType.Decode;
                    break;
                case 0xFFFF07:
                    ret = PrinterConstants.NotReturnableErrorType.Battery;
                    break;
                case 0xFFFF06:
                    ret = PrinterConstants.NotReturnableErrorType.FirmFile;
                    break;
            }

            return ret;
        }
        /// <summary>
        /// バッテリーレベルをBatteryLevelTypeへ変換します。
        /// </summary>
        /// <param name="battery">バッテリーレベル</param>
        /// <returns>BatteryLevelType</returns>
        protected PrinterConstants.BatteryLevelType CPNPBatteryToBatteryLevel(int battery){

            // Any value other than 0 to 4 (QX 0-3, CP 0-4) maps to LevelUnknown, as 255 does explicitly.
            PrinterConstants.BatteryLevelType ret = PrinterConstants.BatteryLevelType.LevelUnknown;

            switch(battery)
            {
                case 0:
                    ret = PrinterConstants.BatteryLevelType.Level0;
                    break;
                case 1:
                    ret = PrinterConstants.BatteryLevelType.Level1;
                    break;
                case 2:
                    ret = PrinterConstants.BatteryLevelType.Level2;
                    break;
                case 3:
                    ret = PrinterConstants.BatteryLevelType.Level3;
                    break;
                case 4:
                    ret = PrinterConstants.BatteryLevelType.Level4;
                    break;
                case 255:
                    ret = PrinterConstants.BatteryLevelType.LevelUnknown;
                    break;
            }
            return ret;
        }

        /// <summary>
        /// CPNPの電源情報をPowerInfoTypeへ変換します（CP: 1 = バッテリー、それ以外 = アダプター）。
        /// </summary>
        /// <param name="powerInfo">電源情報</param>
        /// <returns>PowerInfoType</returns>
        protected PrinterConstants.PowerInfoType CPNPPowerInfoToPowerInfoType(int powerInfo)
        {
            // Exactly 1 means battery power; 0, 2, a negative value or any other value is reported
            // as adapter power.
            return powerInfo == 1 ? PrinterConstants.PowerInfoType.BatteryPowered : PrinterConstants.PowerInfoType.AdapterPowered;
        }

        /// <summary>
        /// 待機(スリークォーターモード)のステータスか
        /// </summary>
        /// <param name="cpnpStatus">CPNPデバイスステータス</param>
        /// <returns>true 、 false</returns>
        private bool IsHeatWaiting(long cpnpStatus)
        {
            // Five DeviceStatus codes count as heat waiting; ConnectedToStatus consults this only
            // when ErrorType is 0 and the status is neither a firmware-update code nor 0xFF10.
            switch (cpnpStatus)
            {
                case 0xFF02:
                case 0xFF04:
                case 0xFF06:
                case 0xFF08:
                case 0xFF0B:
                    return true;
            }
            return false;
        }
    }
}
