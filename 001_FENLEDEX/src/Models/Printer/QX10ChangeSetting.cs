/*
 * Changes the printer's Wi-Fi passphrase over CPNP on a background task and reports the outcome as
 * a ChangeSettingResultType. ChangeSetting runs its steps in a fixed order: a connectless probe
 * that must report PrinterStatus 1, opening a socket within 4 seconds, waiting for the printer's
 * start request, sending the passphrase, then polling until the printer answers or reports an
 * error. Cancellation and exceptions in these steps become Cancel and GeneralError results. One
 * transport object and the current cancel source are kept in fields and reused across calls.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using FENLEDEX.Constants;
using FENLEDEX.Library.Log;
using FENLEDEX.Models.Printer.PrinterProtocol.CPNP;

namespace FENLEDEX.Models.Printer
{
    /// <summary>
    /// プリンター（SELPHY）の設定を変更する制御情報（コードビヘインド）クラスです。
    /// </summary>
    public class QX10ChangeSetting
    {
        /// <summary>
        /// One transport per instance, reused by every ChangeAsync call.
        /// </summary>
        private CPNPTransChangeSetting _trans = new CPNPTransChangeSetting();
        
        /// <summary>
        /// キャンセルトークン
        /// </summary>
        private CancellationTokenSource _cancelSource;

        /// <summary>
        /// リトライ回数
        /// </summary>
        private const int RetryCount = 5;
        
        /// <summary>
        /// 設定変更
        /// </summary>
        /// <param name="ipaddr">プリンタのIPアドレス</param>
        /// <param name="passphrase">Wi-Fi接続パスフレーズ</param>
        /// <returns>タスク</returns>
        /// <exception cref="Exception">例外発生時</exception>
        public Task<PrinterConstatns.ChangeSettingResultType> ChangeAsync(string ipaddr, string passphrase)
        {
            // A fresh source is made for each call; a second ChangeAsync before the first one ends
            // replaces the source that CancelPasswordChange targets.
            this._cancelSource = new CancellationTokenSource();
            CancellationToken cancelToken = this._cancelSource.Token;

            return Task.Run(
                () =>
                {
                    // ChangeSetting catches cancellation and other exceptions in its main steps
                    // and returns them as Cancel or GeneralError.
                    PrinterConstatns.ChangeSettingResultType ret = ChangeSetting(ipaddr, passphrase, cancelToken);
                    // Once the source is disposed and cleared, a later CancelPasswordChange finds
                    // null and does nothing.
                    this._cancelSource.Dispose();
                    this._cancelSource = null;
                    return ret;
                }
            );
        }

        /// <summary>
        /// Wi-Fiパスフレーズ変更をキャンセルする
        /// </summary>
        public void CancelPasswordChange()
        {
            this._cancelSource?.Cancel();
        }

        /// <summary>
        /// 実処理
        /// </summary>
        /// <param name="ipaddr">プリンタのIPアドレス</param>
        /// <param name="passphrase">Wi-Fi接続パスフレーズ</param>
        /// <param name="cancelToken">キャンセルトークン</param>
        /// <returns>Wi-Fiパスフレーズ変更結果</returns>
        private PrinterConstatns.ChangeSettingResultType ChangeSetting(string ipaddr, string passphrase, CancellationToken cancelToken)
        {
            DebugLog.Start(this);

            PrinterConstatns.ChangeSettingResultType ret = PrinterConstatns.ChangeSettingResultType.Success;
            try
            {
                CPNPConnected connected = null;

                // connect-lessで印刷可能かを調べる
                int re;
                // A null probe result is retried, with no pause, up to five times. Any non-null
                // answer ends the loop at once: PrinterStatus 1 continues, 2 returns Busy, and
                // anything else returns GeneralError.
                for (re = 0; re < RetryCount; ++re)
                {
                    CPNPConnectless connectless = this._trans.GetConnectlessInfo(ipaddr);
                    if (connectless != null)
                    {
                        if (connectless.PrinterStatus == 1)
                        {
                            break;
                        }

                        if (connectless.PrinterStatus == 2)
                        {
                            return PrinterConstatns.ChangeSettingResultType.Busy;
                        }
                        return PrinterConstatns.ChangeSettingResultType.GeneralError;
                    }
                }
                // re reaches RetryCount only when all five probes returned null.
                if (re >= RetryCount)
                {
                    return PrinterConstatns.ChangeSettingResultType.GeneralError;
                }
                
                // printerと通信開始
                ret = this.OpenSocket(ipaddr, cancelToken);
                // OpenSocket yields GeneralError when 4 seconds pass without a connection, and
                // that result is passed straight back.
                if (ret != PrinterConstatns.ChangeSettingResultType.Success)
                {
                    return ret;
                }

                // 印刷開始要求
                connected = this._trans.GetStatus();
                // Same wait as BasePrintSendOperation.WaitStartPrint, except that a null status
                // throws QX10Exception, which the general catch below turns into GeneralError.
                while (true)
                {
                    cancelToken.ThrowIfCancellationRequested();
                    connected = this._trans.GetStatus();
                    if (connected == null)
                    {
                        throw new QX10Exception("connection error (1)");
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

                // 設定変更
                this._trans.SendChangeSetting(passphrase);

                // 設定変更要求に対するレスポンスを待機する
                while (true)
                {
                    // Waits for DataRequest 0x1030000 together with DeviceStatus 0x101, which the
                    // code logs as the request to execute the change. ret still holds Success from
                    // OpenSocket, so leaving by that break reports Success. ErrorType 0x40000
                    // gives BatteryError and 0xFF0000 gives GeneralError; anything else keeps
                    // polling with no time limit.
                    cancelToken.ThrowIfCancellationRequested();
                    connected = this._trans.GetStatus();
                    // Logs the whole status on every poll, about twice a second.
                    DebugLog.Info(this,connected.ToString()); 
                    if (connected.DataRequest == 0x1030000 && 
                        connected.DeviceStatus == 0x101)
                    {
                        DebugLog.Info(this, "Request Execute Change Setting");
                        break;
                    }
                    if (connected.ErrorType == 0x40000)     // 電池切れ
                    {
                        ret = PrinterConstatns.ChangeSettingResultType.BatteryError;
                        break;
                    }
                    if (connected.ErrorType == 0xFF0000)    // リトライ不可エラー
                    {
                        ret = PrinterConstatns.ChangeSettingResultType.GeneralError;
                        break;
                    }
                    for (int i = 0; i < 5; ++i)
                    {
                        cancelToken.ThrowIfCancellationRequested();
                        Thread.Sleep(100);
                    }
                }
            }
            catch (OperationCanceledException e)
            {
                // Reached from any ThrowIfCancellationRequested check once CancelPasswordChange
                // has run.
                DebugLog.Error(this,e);
                ret = PrinterConstatns.ChangeSettingResultType.Cancel;
            }
            catch(Exception e)
            {
                DebugLog.Error(this, e);
                ret = PrinterConstatns.ChangeSettingResultType.GeneralError;
            }

            // Closing has its own try, so a failure there is only logged and cannot replace the
            // result already chosen.
            try
            {
                this._trans.CloseSocket();
            }
            catch(Exception e)
            {
                DebugLog.Error(this, e);
            }

            DebugLog.End(this);
            return ret;
        }

        /// <summary>
        /// プリンターとの通信
        /// </summary>
        /// <param name="ipAddr">プリンタのIPアドレス</param>
        /// <param name="cancelToken">キャンセルトークン</param>
        /// <returns>Wi-Fiパスフレーズ変更結果</returns>
        private PrinterConstatns.ChangeSettingResultType OpenSocket(string ipAddr, CancellationToken cancelToken)
        {
            // Retries _trans.OpenSocket about every 500 ms until it returns 0 or the 4000 ms
            // UtilTimeout runs out. A -1 reply, logged as busy, sets isBusy, which is passed to
            // the next attempt; any other non-zero reply clears it. For example, replies of -1
            // then 0 mean the second attempt is made with isBusy true, and the result is Success.
            PrinterConstatns.ChangeSettingResultType ret = PrinterConstatns.ChangeSettingResultType.Success;
            bool isBusy = false;
            // The starting -4 is overwritten by the first attempt before it is ever read.
            int re = -4;

            // printerと通信開始
            UtilTimeout timeout = new UtilTimeout(4000);
            while (true)
            {
                cancelToken.ThrowIfCancellationRequested();
                // The timeout is checked before each attempt, so an attempt begun just before 4 s
                // can still connect; cancellation throws out to ChangeSetting.
                if (timeout.IsOver)
                {
                    ret = PrinterConstatns.ChangeSettingResultType.GeneralError;
                    break;
                }
                //printerと通信開始
                re = this._trans.OpenSocket(ipAddr, isBusy);

                if (re == 0)
                {
                    DebugLog.Info(this, "Connected to printer.");
                    break;
                }

                if (re == -1)
                {
                    DebugLog.Info(this, "Printer is busy.");
                    isBusy = true;
                }
                else
                {
                    DebugLog.Info(this, "Printer not found");
                    isBusy = false;
                }

                for (int i = 0; i < 5; ++i)
                {
                    cancelToken.ThrowIfCancellationRequested();
                    Thread.Sleep(100);
                }
            }

            return ret;
        }
    }
}
