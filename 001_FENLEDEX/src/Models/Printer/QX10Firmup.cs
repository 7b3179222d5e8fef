/*
 * Updates a printer's firmware over a network connection, using firmware data embedded as a
 * manifest resource in the running assembly, and decides whether such an update is needed.
 * NeedsFirmup reads a 4-byte version from near the end of that resource and compares it with the
 * printer's reported version. FirmupAsync runs Firmup on a worker thread. Firmup checks the
 * battery level and the printer's connectionless status, opens a socket and the firmware file, and
 * then hands off to FirmupLooper for the polling exchange. CancelFirmup signals the token source
 * that FirmupAsync created, and failures inside the exchange come back as a FirmupResultType value
 * rather than being thrown.
 */
using System;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using FENLEDEX.Constants;
using FENLEDEX.Library.Log;

namespace FENLEDEX.Models.Printer
{
    public class QX10Firmup
    {
        /// <summary>
        /// The firmware data's version occupies FirmdataIntVersionSize bytes, starting this many
        /// bytes before the end of the resource; for a 100-byte resource the read covers bytes 92
        /// to 95.
        /// </summary>
        private const int FirmdataIntVersionLastIndex = 8;
        private const int FirmdataIntVersionSize = 4;
        /// <summary>
        /// Token source of the run in progress. FirmupAsync replaces it on each call and the worker
        /// sets it to null when it finishes, so a CancelFirmup call before a run starts or after it
        /// ends does nothing.
        /// </summary>
        private CancellationTokenSource _cancelSource;


        #region "Public methods"
        /// <summary>
        /// ファームアップの動作が必要かを確認します。
        /// </summary>
        /// <remarks>
        /// 内部でファームデータを読み込みます。
        /// </remarks>
        /// <param name="printer">プリンタ情報(ファーム・バッテリー情報を参照)</param>
        /// <param name="firmdataResourceId">ファームデータのリソースID</param>
        /// <returns>ファームアップが必要か</returns>
        public static bool NeedsFirmup(Printer printer, string firmdataResourceId)
        {
            bool needsFiremup = false;
            // The result is true only when the embedded data's version is strictly greater than
            // the printer's. For data version 5 and printer version 4, IsLessThanFirmware returns
            // false, so an update is needed. A missing resource makes IsLessThanFirmware return
            // true, so the result is false.
            if(!IsLessThanFirmware(printer, firmdataResourceId))
            {
                needsFiremup = true;
            }
            return needsFiremup;
        }

        /// <summary>
        /// ファームアップを非同期で開始します。
        /// </summary>
        /// <remarks>
        /// CancelFirmup()呼び出し以外で本処理を中断することはありません。
        /// </remarks>
        /// <param name="printer">プリンタ情報(ファーム・バッテリー情報を参照)</param>
        /// <param name="firmdataResourceId">ファームデータのリソースID</param>
        /// <returns>全ての処理を終えた時</returns>
        public Task<PrinterConstatns.FirmupResultType> FirmupAsync(Printer printer, string firmdataResourceId)
        {
            // A new source is made for each call, and its token is captured here so the worker
            // keeps using this run's token even if the field is later replaced.
            _cancelSource = new CancellationTokenSource();
            CancellationToken cancelToken = _cancelSource.Token;
            return Task.Run<PrinterConstatns.FirmupResultType>(() =>
            {
                var result = this.Firmup(printer, firmdataResourceId, cancelToken);
                // Disposing and clearing the source after Firmup returns turns a later
                // CancelFirmup into a no-op through its null-conditional call.
                _cancelSource.Dispose();
                _cancelSource = null;
                return result;
            });
        }

        /// <summary>
        /// ファームアップをキャンセルします。
        /// </summary>
        /// <remarks>
        /// CancelFirmupが実行した時点で処理が中断されます。
        /// ファームアップ処理中に本メソッドを呼び出すと、
        /// 戻り値Cancel(失敗)で処理を終了します。
        /// </remarks>
        public void CancelFirmup()
        {
            _cancelSource?.Cancel();
        }
        #endregion


        #region "Private methods"
        /// <summary>
        /// ファームアップ処理
        /// </summary>
        /// <remarks>
        /// 切断時/例外発生時はDisconnected(失敗)で終了します。
        /// </remarks>
        /// <param name="printer">プリンタ情報(ファーム・バッテリー情報を参照)</param>
        /// <param name="firmdataResourceId">ファームデータのリソースID</param>
        /// <param name="cancelToken">キャンセルトークン</param>
        /// <returns>ファームアップ結果</returns>
        private PrinterConstatns.FirmupResultType Firmup(Printer printer, string firmdataResourceId, CancellationToken cancelToken)
        {
            DebugLog.Start(this);
            PrinterConstatns.FirmupResultType ret = PrinterConstatns.FirmupResultType.Success;

            // バッテリー残量、ファームアップの必要性などから利用可能かを判定
            ret = this.CheckFirmup(printer);
            if(ret != PrinterConstatns.FirmupResultType.Success)
            {
                return ret;
            }

            try
            {
                string ip = printer.IpAddress;
                // Queries the printer's state without a socket. A null reply is treated as a lost
                // connection and becomes Disconnected through the QX10Exception handler.
                Models.Printer.PrinterProtocol.CPNP.CPNPConnectless connectless = _trans.GetConnectlessInfo(ip);
                if (connectless == null)
                {
                    throw new QX10Exception("Start Printing Disconnect");
                }

                // Firmup proceeds only when PrinterStatus is 1 and Error is 0. One specific error
                // code is reported as BatteryError, and any other not-ready state as GeneralError.
                // Returns inside the try still run the finally block.
                if (connectless.PrinterStatus != 1 || connectless.Error != 0)
                {
                    if (connectless.Error == 327427L)
                    {
                        ret = PrinterConstatns.FirmupResultType.BatteryError;
                    }
                    else
                    {
                        ret = PrinterConstatns.FirmupResultType.GeneralError;
                    }
                    return ret;
                }

                // A nonzero code means the socket did not open; the finally block still calls
                // CloseSocket.
                int errcode = _trans.OpenSocket(ip, false);
                if (errcode != 0)
                {
                    return PrinterConstatns.FirmupResultType.GeneralError;
                }

                // When the firm file cannot be opened, no data is sent and FirmFileError is
                // returned.
                if (_trans.OpenFirmFile(firmdataResourceId))
                {
                    // If FirmupLooper throws, this CloseFirmFile is skipped and the finally block
                    // closes the file instead.
                    ret = FirmupLooper(cancelToken);
                    _trans.CloseFirmFile();
                }
                else
                {
                    ret = PrinterConstatns.FirmupResultType.FirmFileError;
                }

            }
            catch (OperationCanceledException ex)
            {
                // This exception is raised by ThrowIfCancellationRequested in FirmupLooper after
                // CancelFirmup, and it is reported as Cancel.
                DebugLog.Error(this, ex);
                ret = PrinterConstatns.FirmupResultType.Cancel;
            }
            catch (QX10Exception ex)
            {
                DebugLog.Error(this, ex);
                // QX10Exception comes from a null status reply or a failed transfer, and every
                // such case is reported as Disconnected.
                ret = PrinterConstatns.FirmupResultType.Disconnected;
            }
            catch (Exception ex)
            {
                DebugLog.Error(this, ex);
                ret = PrinterConstatns.FirmupResultType.GeneralError;
            }
            finally
            {
                // Runs on every path after the battery check, including the early returns from
                // within the try.
                _trans.CloseFirmFile();
                _trans.CloseSocket();
            }
            DebugLog.End(this);
            return ret;
        }

        /// <summary>
        /// ファームアップのループ処理
        /// </summary>
        /// <remarks>
        /// 切断時/例外発生時はDisconnected(失敗)で終了します。
        /// </remarks>
        /// <param name="cancelToken">キャンセルトークン</param>
        /// <returns>ファームアップ結果</returns>
        private PrinterConstatns.FirmupResultType FirmupLooper(CancellationToken cancelToken)
        {
            DebugLog.Start(this);
            PrinterProtocol.CPNP.CPNPConnected cpnpConnected = null;
            PrinterConstatns.FirmupResultType ret = PrinterConstatns.FirmupResultType.Success;
            // The first phase polls about every 500 ms, split into five 100 ms sleeps so that a
            // cancellation is noticed within about 100 ms.
            const int sleepLoopCount = 5;
            const int sleepTime = 100;
            long old_DataRequestRetry = 0;
            long old_ExtraDataRequest = 0;
            long old_ExtraDataRequest2 = 0;

            PollingTime pollinTimer = new PollingTime();

            cpnpConnected = _trans.GetStatus();
            // Phase one waits until the printer reports a received request whose DataRequest
            // equals the start value; a null status means the connection is gone.
            while (true)
            {
                cancelToken.ThrowIfCancellationRequested();
                cpnpConnected = _trans.GetStatus();

                if (cpnpConnected == null)
                {
                    throw new Models.Printer.QX10Exception("connection error (1)");
                }
                if (cpnpConnected.IsReceived && cpnpConnected.DataRequest == 65536L)
                {
                    DebugLog.Info(this, "Request start print");
                    break;
                }

                for (int i = 0; i < sleepLoopCount; ++i)
                {
                    cancelToken.ThrowIfCancellationRequested();
                    Thread.Sleep(sleepTime);
                }
                continue;
            }

            // Phase two announces the start, then serves the printer's data requests until it asks
            // for execution or reports an error. The execute check comes first, followed by the
            // file, battery and general error codes; a break with an error result skips phase
            // three.
            _trans.SendStartFirmup();
            pollinTimer.Reset();

            while (true)
            {
                cancelToken.ThrowIfCancellationRequested();
                cpnpConnected = _trans.GetStatus();
                DebugLog.Info(this, cpnpConnected?.ToString() ?? string.Empty);

                if (cpnpConnected == null)
                {
                    throw new Models.Printer.QX10Exception("connection error (2)");
                }

                if ((cpnpConnected.DataRequest == 33751040L) && (cpnpConnected.DeviceStatus == 514L))
                {
                    DebugLog.Info(this, "Request Execute Firmup");
                    break;
                }
                if (cpnpConnected.Error == 16776966L)
                {
                    ret = PrinterConstatns.FirmupResultType.FirmFileError;
                    break;
                }
                if (cpnpConnected.ErrorType == 262144L)
                {
                    ret = PrinterConstatns.FirmupResultType.BatteryError;
                    break;
                }
                if (cpnpConnected.ErrorType == 16711680L)
                {
                    ret = PrinterConstatns.FirmupResultType.GeneralError;
                    break;
                }

                // Any status other than the data request value waits for the interval PollingTime
                // gives and then polls again.
                if (cpnpConnected.DataRequest != 33685504L)
                {
                    Thread.Sleep(pollinTimer.GetMilliseconds());
                    continue;
                }
                else
                {
                    // 前回と異なるリトライ回数なら、データリクエストを送信
                    pollinTimer.Reset();
                    // A request is served only when at least one of the three counters differs
                    // from the last served request, so repeated reports of the same request are
                    // not answered twice. Because the remembered values start at 0, a first
                    // request with all three counters at 0 counts as already served.
                    if (cpnpConnected.DataRequestRetry != old_DataRequestRetry  ||
                        cpnpConnected.ExtraDataRequest != old_ExtraDataRequest  ||
                        cpnpConnected.ExtraDataRequest2 != old_ExtraDataRequest2)
                    {
                        old_DataRequestRetry = cpnpConnected.DataRequestRetry;
                        old_ExtraDataRequest = cpnpConnected.ExtraDataRequest;
                        old_ExtraDataRequest2 = cpnpConnected.ExtraDataRequest2;
                    }
                    else
                    {
                        Thread.Sleep(10);
                        continue;
                    }

                    if (cpnpConnected.DataRequest == 33685504L)
                    {
                        DebugLog.Info(this, "Request Firm Data");
                        // The transport receives the whole status of the request. A false result
                        // becomes a QX10Exception and therefore Disconnected.
                        if (!_trans.SendTransfer(cpnpConnected))
                        {
                            throw new Models.Printer.QX10Exception("failed to update firmware");
                        }
                    }
                }
            }

            if (ret == PrinterConstatns.FirmupResultType.Success)
            {
                // Phase three tells the printer to apply the firmware, then polls until
                // DeviceStatus reaches the finished value. There is no time limit, so only
                // cancellation or a null status ends the wait otherwise.
                _trans.SendExecuteFirmup();
                pollinTimer.Reset();
                while (true)
                {
                    cancelToken.ThrowIfCancellationRequested();
                    cpnpConnected = _trans.GetStatus();
                    DebugLog.Info(this, cpnpConnected?.ToString() ?? string.Empty);

                    if (cpnpConnected == null)
                    {
                        throw new Models.Printer.QX10Exception("connection error (3)");
                    }

                    if (cpnpConnected.DeviceStatus == 240L)
                    {
                        break;
                    }

                    Thread.Sleep(pollinTimer.GetMilliseconds());
                }
            }

            DebugLog.End(this);
            return ret;
        }



        /// <summary>
        /// ファームアップの前提条件を確認します。
        /// </summary>
        /// <param name="printer">プリンタ情報</param>
        /// <returns>問題の種類</returns>
        private PrinterConstatns.FirmupResultType CheckFirmup(Printer printer)
        {
            // Only the battery level is checked here; the version comparison happens separately in
            // NeedsFirmup.
            PrinterConstatns.FirmupResultType ret = PrinterConstatns.FirmupResultType.Success;
            if (!this.CanBatteryHandleFirmup(printer))
            {
                ret = PrinterConstatns.FirmupResultType.BatteryError;
            }
            return ret;
        }

        /// <summary>
        /// プリンタのファームがファームデータより下回っているか
        /// </summary>
        /// <param name="printer">プリンタ情報</param>
        /// <param name="firmdataResourceId">ファームデータのリソースID</param>
        /// <returns>プリンタのファームがファームデータより下回っているか</returns>
        private static bool IsLessThanFirmware(Printer printer, string firmdataResourceId)
        {
            bool isLessThanFirmware = false;

            byte[] versionBuf = new byte[FirmdataIntVersionSize];
            {
                // The stream is null when no resource has the given name; returning true then
                // makes NeedsFirmup report that no update is needed.
                using (var firmDataStream = Assembly.GetExecutingAssembly().GetManifestResourceStream(firmdataResourceId))
                {
                    if (firmDataStream == null)
                    {
                        return true;
                    }
                    // The data is copied into memory so the stream can seek relative to its known
                    // length.
                    var memoryFirmDataStream = new MemoryStream();
                    firmDataStream.CopyTo(memoryFirmDataStream);
                    memoryFirmDataStream.Seek(memoryFirmDataStream.Length - FirmdataIntVersionLastIndex, SeekOrigin.Begin);
                    memoryFirmDataStream.Read(versionBuf, 0, FirmdataIntVersionSize);
                    memoryFirmDataStream.Dispose();
                }
            }

            var firmDataVersion = new Version(Util.GetIntFirmVersion(versionBuf));
            var printerFirmVersion = new Version(printer.IntFirmVersion);

            // Equal versions also make isLessThanFirmware true, so NeedsFirmup returns false and
            // no update is done.
            if (firmDataVersion.CompareTo(printerFirmVersion) <= 0)
            {
                isLessThanFirmware = true;
            }

            return isLessThanFirmware;
        }

        /// <summary>
        /// バッテリー残量がファームアップに対応しているか
        /// </summary>
        /// <param name="printer">プリンタ情報</param>
        /// <returns>ファームアップに対応しているか</returns>
        private bool CanBatteryHandleFirmup(Printer printer)
        {
            var batteryLevelType = printer.CurrentBatteryLevel;
            // Only YELLOW and FULL allow an update; every other level makes CheckFirmup return
            // BatteryError.
            switch (batteryLevelType)
            {
                case Constants.PrinterConstatns.BatteryLevelType.YELLOW:
                case Constants.PrinterConstatns.BatteryLevelType.FULL:
                    return true;
                default:
                    return false;
            }
        }
        #endregion


        /// <summary>
        /// One transport per QX10Firmup instance holds the socket and firmware file between Firmup
        /// and FirmupLooper; the static IsLessThanFirmware does not use it.
        /// </summary>
        PrinterProtocol.CPNP.CPNPTransFirmup _trans = new PrinterProtocol.CPNP.CPNPTransFirmup();
    }
}
