/*
 * Updates a printer's firmware over the network, and decides whether an update or a downloaded
 * file is needed. FirmupAsync runs PrinterFirmup on a worker thread. PrinterFirmup checks the
 * battery and the connectionless status, then opens the socket and the firmware file through the
 * shared _transFirmup. FirmupLooper then polls the printer's status, sends data as the printer
 * asks for it and, for some printer types, sends an execute request. CancelFirmup shares the
 * CancellationTokenSource with the polling loops so it can stop them, and every exception becomes
 * a FirmupResultType. NeedsFirmup and IsDownloadedFirmware are static checks that compare version
 * strings as System.Version values.
 */
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using FENLEDEX.Library.Constants;
using FENLEDEX.Library.Log;
using FENLEDEX.Constants;
using FENLEDEX.Models.Printer.PrinterProtocol.CPNP;
using FENLEDEX.Models.FileAccess;

namespace FENLEDEX.Models.Printer.PrinterSpec.PrinterFirmup
{
    public class Firmup
    {
        /// <summary>
        /// One protocol object per Firmup instance holds the socket and the open firmware file. Its
        /// open, close and status calls must happen in the order PrinterFirmup and FirmupLooper use
        /// them.
        /// </summary>
        private CPNPTransFirmup _transFirmup = new CPNPTransFirmup();
        /// <summary>
        /// IsDownloadedFirmware reads the embedded version starting this many bytes before the end
        /// of the file.
        /// </summary>
        private const int FirmDataExtVersionLastIndex = 12;
        private const int FirmDataExtVersionSize = 4;
        /// <summary>
        /// Created by each FirmupAsync call. It is disposed and set to null either when that run
        /// ends or by CancelFirmup, so it is null whenever no run is active.
        /// </summary>
        private CancellationTokenSource _cancelSource;

        /// <summary>
        /// Values compared against the Error, ErrorType, DataRequest and DeviceStatus fields that
        /// _transFirmup reports. They are used only as named here.
        /// </summary>
        private const int OpenSocketSuccess = 0;
        private const long DataRequestNonRequest = 0;
        private const long DataRequestStartPrintRequest = 65536;
        private const long DataRequestFirmDataRequest = 33685504;
        private const long DataRequestExecuteFirmupRequest = 33751040;
        private const long DeviceStatusReady = 514;
        private const long DeviceStatusWaitDisconnectSession = 240;
        private const long ErrorFirmFile = 16776966;
        private const long ErrorTypeBattery = 262144;
        private const long ErrorTypeGeneral = 16711680;
        /// <summary>
        /// These two printer types are given by casting numeric enum values. CanBatteryHandleFirmup
        /// and NeedsExecute compare against them with ==, so the numbers must match the enum's
        /// members.
        /// </summary>
        private const PrinterTypeConstans.PrinterType PrinterTypeCP900 = (PrinterTypeConstans.PrinterType)2;
        private const PrinterTypeConstans.PrinterType PrinterTypeCP1500 = (PrinterTypeConstans.PrinterType)3;

        /// <summary>
        /// Returns true only when firmDataVersion parses and is strictly newer than the printer's
        /// version, or when the printer's version cannot be parsed. A null or empty firmDataVersion
        /// always gives false. Setting referTempVer compares against TmpExtFirmVersion when that
        /// value is set.
        /// </summary>
        public static bool NeedsFirmup(PrinterData printer, string firmDataVersion, bool referTempVer = false)
        {
            // Do not update if firmware has no updates.
            if (string.IsNullOrEmpty(firmDataVersion))
            {
                return false;
            }

            // Update if printer version is old
            if (!IsLessThanFirmware(printer, firmDataVersion, referTempVer))
            {
                // IsLessThanFirmware is false only when the offered version is greater. For
                // example, "1.2.0" against a printer at "1.1.5" gives CompareTo 1 and so an
                // update, while equal versions give no update.
                return true;
            }
            else
            {
                return false;
            }
        }

        public Task<PrinterConstants.FirmupResultType> FirmupAsync(PrinterData printer, string frimupFilePath,
                                                                    Action<double> progressCallback)
        {
            // The token is taken before Task.Run, so the worker keeps its own copy even after the
            // field is cleared.
            _cancelSource = new CancellationTokenSource();
            CancellationToken cancelToken = _cancelSource.Token;

            // The task never faults for errors inside PrinterFirmup, because that method catches
            // every exception and returns a result code instead.
            return Task.Run<PrinterConstants.FirmupResultType>(() =>
            {
                var ret = PrinterFirmup(printer, frimupFilePath, progressCallback, cancelToken);
                // Clears the shared source when the run ends, so a later CancelFirmup does
                // nothing.
                _cancelSource?.Dispose();
                _cancelSource = null;
                return ret;
            });
        }

        public void CancelFirmup()
        {
            // The null-conditional calls make this a no-op when no update is running. A running
            // update sees the cancellation at its next ThrowIfCancellationRequested and ends with
            // FirmupResultType.Cancel.
            _cancelSource?.Cancel();
            _cancelSource?.Dispose();
            _cancelSource = null;
        }

        private PrinterConstants.FirmupResultType PrinterFirmup(PrinterData printer, string frimupFilePath,
                                                                    Action<double> progressCallback,
                                                                    CancellationToken cancelToken)
        {
            DebugLog.Start(this);

            // The battery check runs first and needs no network, so a low battery returns
            // BatteryError before the printer is contacted.
            PrinterConstants.FirmupResultType ret = CheckFirmup(printer);
            if (ret != PrinterConstants.FirmupResultType.Success)
            {
                return ret;
            }

            try
            {
                // Checking the status of the printer
                CPNPConnectless cInfo = _transFirmup.GetConnectlessInfo(printer.IpAddress);
                if (cInfo == null)
                {
                    // PrinterException is mapped below to Disconnected, so an unreachable printer
                    // reports Disconnected rather than GeneralError.
                    throw new PrinterException("Printer not connected.");
                }
                // The printer must be Online with Error 0. Printing gives Busy, and any other
                // state or error gives GeneralError, without opening a socket.
                if ((cInfo.PrinterStatus != Convert.ToUInt32(PrinterConstants.PrinterStatus.Online))
                    || (cInfo.Error != 0))
                {
                    if (cInfo.PrinterStatus == Convert.ToUInt32(PrinterConstants.PrinterStatus.Printing))
                    {
                        ret = PrinterConstants.FirmupResultType.Busy;
                    }
                    else
                    {
                        ret = PrinterConstants.FirmupResultType.GeneralError;
                    }
                    return ret;
                }

                if (_transFirmup.OpenSocket(printer.IpAddress, false) != OpenSocketSuccess)
                {
                    return PrinterConstants.FirmupResultType.GeneralError;
                }

                // The file is opened only after the socket succeeds. A missing or unopenable file
                // gives GeneralError, and the finally block still closes the socket.
                if ((FileEx.Exists(frimupFilePath))
                    && _transFirmup.OpenFirmFileFromFilePath(frimupFilePath))
                {
                    // NeedsExecute picks the end condition of the transfer loop and whether the
                    // execute phase runs.
                    ret = FirmupLooper(NeedsExecute(printer.PrinterType), progressCallback, cancelToken);
                    _transFirmup.CloseFirmFile();
                }
                else
                {
                    ret = PrinterConstants.FirmupResultType.GeneralError;
                }
            }
            catch (OperationCanceledException opeEx)
            {
                DebugLog.Error(this, opeEx);
                ret = PrinterConstants.FirmupResultType.Cancel;
            }
            catch (PrinterException prEx)
            {
                DebugLog.Error(this, prEx);
                ret = PrinterConstants.FirmupResultType.Disconnected;
            }
            catch (Exception ex)
            {
                DebugLog.Error(this, ex);
                ret = PrinterConstants.FirmupResultType.GeneralError;
            }
            finally
            {
                // Runs on every exit from the try, including the early returns before the socket
                // or file were opened. On success CloseFirmFile is therefore called a second time.
                _transFirmup.CloseFirmFile();
                _transFirmup.CloseSocket();
            }

            DebugLog.End(this);
            return ret;
        }

        /// <summary>
        /// Runs in up to three polling phases. First it waits for a StartPrintRequest. Next it
        /// sends StartFirmup and serves each FirmDataRequest until the printer reports ready. When
        /// isExecute holds and no error was seen, it sends ExecuteFirmup and waits for the
        /// disconnect status. Error codes seen in the second phase end it with a failure result
        /// rather than an exception.
        /// </summary>
        private PrinterConstants.FirmupResultType FirmupLooper(bool isExecute, Action<double> progressCallback, CancellationToken cancelToken)
        {
            DebugLog.Start(this);

            PrinterConstants.FirmupResultType ret = PrinterConstants.FirmupResultType.Success;
            // Last DataRequestRetry and extra request values that were served. A FirmDataRequest
            // is sent only when one of them changes, so a request with all three equal to zero
            // matches this start state and is not served until one of them changes.
            long preRetry = 0;
            long preExtraRequest = 0;
            long preExtraRequest2 = 0;
            PollingTime pollingTime = new PollingTime();

            try
            {
                // Request printer start
                _transFirmup.GetStatus();

                // Waiting for reception of StartPrintRequest
                CPNPConnected cConnect = null;
                // Polls about every 500 ms, slept as five 100 ms slices so a cancel is noticed
                // within about 100 ms.
                while (true)
                {
                    //Interrupted by a cancel
                    cancelToken.ThrowIfCancellationRequested();

                    cConnect = _transFirmup.GetStatus();
                    if (cConnect == null)
                    {
                        throw new NullReferenceException("CPNPConnected == null");
                    }
                    // IsReceived must also hold, so a stale DataRequest value cannot start the
                    // transfer.
                    if (cConnect.IsReceived && cConnect.DataRequest == DataRequestStartPrintRequest)
                    {
                        DebugLog.Info(this, "CPNPConnected.DataRequest == StartPrintRequest");
                        break;
                    }
                    else
                    {
                        for (int i = 0; i < 5; i++)
                        {
                            cancelToken.ThrowIfCancellationRequested();
                            Thread.Sleep(100); // Wait 100ms
                        }
                    }
                }

                // Send StartFirmupReport
                _transFirmup.SendStartFirmup();

                pollingTime.Reset();
                while (true)
                {
                    //Interrupted by a cancel
                    cancelToken.ThrowIfCancellationRequested();

                    cConnect = _transFirmup.GetStatus();
                    DebugLog.Info(this, cConnect.ToString());
                    if (cConnect == null)
                    {
                        throw new NullReferenceException("CPNPConnected == null");
                    }
                    // The end condition is checked before the error codes. A ready status with the
                    // expected DataRequest ends the loop with Success even if an error field is
                    // also set.
                    if (isExecute)
                    {
                        if ((cConnect.DataRequest == DataRequestExecuteFirmupRequest)
                            && (cConnect.DeviceStatus == DeviceStatusReady))
                        {
                            // Nomal(Printer with execute Processing)
                            DebugLog.Info(this, "CPNPConnected.DataRequest == ExecuteFirmupRequest");
                            break;
                        }
                    }
                    else
                    {
                        if ((cConnect.DataRequest == DataRequestNonRequest)
                            && (cConnect.DeviceStatus == DeviceStatusReady))
                        {
                            // Nomal(Printer without execute Processing)
                            DebugLog.Info(this, "CPNPConnected.DataRequest == NonRequest");
                            break;
                        }
                    }

                    if (cConnect.Error == ErrorFirmFile)
                    {
                        ret = PrinterConstants.FirmupResultType.FirmFileError;
                        break;
                    }
                    else if (cConnect.ErrorType == ErrorTypeBattery)
                    {
                        ret = PrinterConstants.FirmupResultType.BatteryError;
                        break;
                    }
                    else if (cConnect.ErrorType == ErrorTypeGeneral)
                    {
                        ret = PrinterConstants.FirmupResultType.GeneralError;
                        break;
                    }

                    // Any request other than FirmDataRequest waits for the interval pollingTime
                    // gives. That interval is reset after each FirmDataRequest, so the wait
                    // restarts once data has been served.
                    if (cConnect.DataRequest != DataRequestFirmDataRequest)
                    {
                        // in case of preparing data for FirmData requests
                        Thread.Sleep(pollingTime.GetMilliseconds());
                    }
                    else
                    {
                        pollingTime.Reset();
                        // The printer repeats the same FirmDataRequest until it moves on, so an
                        // unchanged retry and extra request triple means the block was already
                        // sent. Only a new combination triggers SendTransfer.
                        if ((cConnect.DataRequestRetry != preRetry)
                            || (cConnect.ExtraDataRequest != preExtraRequest)
                            || (cConnect.ExtraDataRequest2 != preExtraRequest2))
                        {
                            // receive
                            preRetry = cConnect.DataRequestRetry;
                            preExtraRequest = cConnect.ExtraDataRequest;
                            preExtraRequest2 = cConnect.ExtraDataRequest2;
                        }
                        else
                        {
                            // timeout
                            Thread.Sleep(10); // Wait 10ms
                            continue;
                        }

                        if (cConnect.DataRequest == DataRequestFirmDataRequest)
                        {
                            // Sending a Firmware
                            DebugLog.Info(this, "CPNPConnected.DataRequest == FirmDataRequest");
                            if (!_transFirmup.SendTransfer(cConnect, progressCallback))
                            {
                                // A failed block aborts the whole update. PrinterFirmup maps this
                                // plain Exception to GeneralError.
                                throw new Exception("Failed to update firmware");
                            }
                        }
                    }
                }

                if (isExecute
                    && (ret == PrinterConstants.FirmupResultType.Success))
                {
                    // Process Selphy firmware update requests
                    _transFirmup.SendExecuteFirmup();

                    pollingTime.Reset();
                    // This loop checks no error fields, so only the WaitDisconnectSession status
                    // or a cancel ends it.
                    while (true)
                    {
                        //Interrupted by a cancel
                        cancelToken.ThrowIfCancellationRequested();

                        cConnect = _transFirmup.GetStatus();
                        DebugLog.Info(this, cConnect.ToString());
                        if (cConnect.DeviceStatus == DeviceStatusWaitDisconnectSession)
                        {
                            // Waiting for the session to be disconnected
                            DebugLog.Info(this, "CPNPConnected.DeviceStatus == WaitDisconnectSession");
                            break;
                        }

                        Thread.Sleep(pollingTime.GetMilliseconds());
                    }
                }

            }
            catch
            {
                // Exceptions, including OperationCanceledException, pass unchanged to
                // PrinterFirmup, which turns them into result codes.
                throw;
            }

            DebugLog.End(this);
            return ret;
        }

        /// <summary>
        /// Returns true when the offered version is less than or equal to the printer's version, or
        /// when the offered string fails to parse (iCheck is -1). It returns false when it is
        /// newer, or when the printer's version fails to parse (iCheck is 1). System.Version needs
        /// two to four numeric parts, so a string such as "1" throws and takes these paths.
        /// </summary>
        private static bool IsLessThanFirmware(PrinterData printer, string firmDataVersion, bool referTempVer)
        {
            bool ret = false;
            Version firmUpdataVer = null;
            Version printerExtVer = null;
            int iCheck = 0;

            // Check version format
            try
            {
                firmUpdataVer = new Version(firmDataVersion);
            }
            catch (Exception ex)
            {
                iCheck = -1;
                DebugLog.Error(null, ex);
            }

            if (iCheck == 0)
            {
                try
                {
                    // The non-short-circuit & evaluates both operands, but the result is the same
                    // as with &&. The temporary version is used only when the caller asks and it
                    // is non-empty.
                    if (!string.IsNullOrEmpty(printer.TmpExtFirmVersion) & referTempVer)
                    {
                        printerExtVer = new Version(printer.TmpExtFirmVersion);
                    }
                    else
                    {
                        printerExtVer = new Version(printer.ExtFirmVersion);
                    }
                }
                catch (Exception ex)
                {
                    iCheck = 1;
                    DebugLog.Error(null, ex);
                }
            }

            // Comparing Versions
            if (iCheck == 0)
            {
                iCheck = firmUpdataVer.CompareTo(printerExtVer);
            }
            if (iCheck <= 0)
            {
                ret = true;
            }

            return ret;
        }

        /// <summary>
        /// Reads the 4-byte version block that ends 8 bytes before the end of the file and compares
        /// it with ExtVersion. For a 1000-byte file it reads bytes 988 to 991. A null detail, a
        /// missing file, an unparsable version or a file shorter than 12 bytes gives false.
        /// </summary>
        public static bool IsDownloadedFirmware(FirmwareDetail firmwareDetail)
        {
            bool ret = false;
            try
            {
                // Check Firmware File.
                if ((!string.IsNullOrEmpty(firmwareDetail?.FirmwareFilePath))
                     && (FileEx.Exists(firmwareDetail.FirmwareFilePath)))
                {
                    byte[] bytes = new byte[FirmDataExtVersionSize];

                    // Get Firmware Ver.
                    using (Stream stream = FileEx.ReadFile(firmwareDetail.FirmwareFilePath))
                    {
                        // The whole file is copied into memory so the stream can seek from its
                        // end, whatever kind of stream ReadFile returns.
                        Stream ms = new MemoryStream();
                        stream.CopyTo(ms);
                        ms.Seek((ms.Length - FirmDataExtVersionLastIndex), SeekOrigin.Begin);
                        ms.Read(bytes, 0, FirmDataExtVersionSize);
                        ms.Dispose();
                    }

                    // Check Firmware Ver.
                    string extFWVersion = PrinterUtil.GetExtFirmVersion(bytes);
                    Version tmpExtFWVer = new Version(extFWVersion);
                    Version dlExtFWVer = new Version(firmwareDetail.ExtVersion);
                    // Only an exact version match counts as downloaded. A newer or older file
                    // gives false.
                    if (tmpExtFWVer.CompareTo(dlExtFWVer) == 0)
                    {
                        // Download Completed.
                        ret = true;
                    }
                }
            }
            catch (Exception ex)
            {
                DebugLog.Error(null, ex);
            }

            return ret;
        }

        /// <summary>
        /// The only pre-update check is the battery. Unsupported printer types fail it too, so they
        /// get BatteryError.
        /// </summary>
        private PrinterConstants.FirmupResultType CheckFirmup(PrinterData printer)
        {
            PrinterConstants.FirmupResultType ret =
                PrinterConstants.FirmupResultType.Success;

            if (!CanBatteryHandleFirmup(printer))
            {
                ret = PrinterConstants.FirmupResultType.BatteryError;
            }

            return ret;
        }

        private bool CanBatteryHandleFirmup(PrinterData printer)
        {
            // PrinterTypeCP900 accepts only Level2 and Level3. Level4 and unknown levels are
            // refused.
            if (printer.PrinterType == PrinterTypeCP900)
            {
                // CP900
                switch (printer.CurrentBatteryLevel)
                {
                     case PrinterConstants.BatteryLevelType.None:
                     case PrinterConstants.BatteryLevelType.LevelUnknown:
                     case PrinterConstants.BatteryLevelType.Level0:
                     case PrinterConstants.BatteryLevelType.Level1:
                        return false;
                     case PrinterConstants.BatteryLevelType.Level2:
                     case PrinterConstants.BatteryLevelType.Level3:
                        return true;
                     case PrinterConstants.BatteryLevelType.Level4:
                        return false;
                    default:
                        return false;
                }
            }
            else if (printer.PrinterType == PrinterTypeCP1500)
            {
                // PrinterTypeCP1500 on external power is allowed at any battery level. On battery
                // it needs Level2 to Level4.
                if (printer.PowerInfo == PrinterConstants.PrinterPower.External)
                {
                    // External Power
                    return true;
                }
                switch (printer.CurrentBatteryLevel)
                {
                    case PrinterConstants.BatteryLevelType.None:
                    case PrinterConstants.BatteryLevelType.LevelUnknown:
                    case PrinterConstants.BatteryLevelType.Level0:
                    case PrinterConstants.BatteryLevelType.Level1:
                        return false;
                    case PrinterConstants.BatteryLevelType.Level2:
                    case PrinterConstants.BatteryLevelType.Level3:
                    case PrinterConstants.BatteryLevelType.Level4:
                        return true;
                    default:
                        return false;
                }
            }
            else if (printer.PrinterType == PrinterTypeConstans.PrinterType.QX10)
            {
                // QX10 (levels 0 to 3) accepts only its two upper levels, yellow and full.
                switch (printer.CurrentBatteryLevel)
                {
                    case PrinterConstants.BatteryLevelType.Level2:
                    case PrinterConstants.BatteryLevelType.Level3:
                        return true;
                    default:
                        return false;
                }
            }
            else
            {
                // Other printer types
                DebugLog.Info(this, "Not Supported.");
                return false;
            }
        }

        /// <summary>
        /// The CP900 and the QX10 need the separate ExecuteFirmup step after the transfer.
        /// </summary>
        private bool NeedsExecute(PrinterTypeConstans.PrinterType printerType)
        {
            // A true result makes FirmupLooper wait for ExecuteFirmupRequest and then run the
            // execute phase. A false result ends the transfer on NonRequest with ready status and
            // skips that phase.
            switch (printerType)
            {
                case PrinterTypeCP900:
                case PrinterTypeConstans.PrinterType.QX10:
                    // CP900, QX10
                    return true;
                case PrinterTypeCP1500:
                    return false;
                default:
                    // Other printer
                    return false;
            }
        }
    }
}
