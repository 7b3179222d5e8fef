/*
 * Confirms that a printer at a known address still answers with the expected MAC and, if so, fills
 * in its device details. UpdateAsync runs UpdatePrinter on a thread-pool task with a fresh
 * cancellation source that CancelUpdate can trigger. UpdatePrinter first sends a CPNP NIC-info
 * request over UDP straight to the printer's IP, reads the reply with CpnpReadForUdp and compares
 * the MAC taken from a fixed offset. Only after a match does it use CPNPTrans to fetch the device
 * ID and connectless status. It then maps the raw status, power and battery codes to enum values
 * with the helper methods at the end.
 */
using System;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;

using FENLEDEX.Constants;
using FENLEDEX.Library.Constants;
using FENLEDEX.Library.Log;
using FENLEDEX.Models.Printer.PrinterProtocol.CPNP;
using FENLEDEX.Models.Printer.PrinterProtocol.Socket;

using Xamarin.Forms;

using PrinterConnectionStatus = FENLEDEX.Constants.PrinterConstants.PrinterConnectionStatus;
using BatteryLevelType = FENLEDEX.Constants.PrinterConstants.BatteryLevelType;
using PowerInfoType = FENLEDEX.Constants.PrinterConstants.PowerInfoType;

namespace FENLEDEX.Models.Printer.PrinterSpec
{
    /// <summary>
    /// This class update a printer.
    /// </summary>
    public class Update
    {
        #region Declaration

        /// <summary>
        /// Count of Retry to send broadcast
        /// </summary>
        private const int RetryCount = 5;

        /// <summary>
        /// Timeout of receiving data.
        /// </summary>
        private const int Timeout = 1000;

        /// <summary>
        /// Received data
        /// </summary>
        private byte[] _receiveBuffer = new byte[4096];

        /// <summary>
        /// The MAC address of a found printer
        /// </summary>
        private byte[] _macAddress = new byte[6];

        /// <summary>
        /// The IP address of a found printer
        /// </summary>
        private byte[] _ipAddress = new byte[4];

        /// <summary>
        /// This class is used to communicate CPNP Transaction.
        /// </summary>
        private CPNPTrans _trans = new CPNPTrans();

        /// <summary>
        /// Token to cancel search
        /// </summary>
        private CancellationTokenSource _cancelSource;

        #endregion

        #region Public method

        /// <summary>
        /// Each call overwrites _cancelSource with a new source, so CancelUpdate acts on the most
        /// recent update. The task clears the field once UpdatePrinter returns.
        /// </summary>
        public Task<bool> UpdateAsync(PrinterData printer)
        {
            _cancelSource = new CancellationTokenSource();
            CancellationToken cancelToken = _cancelSource.Token;

            return Task.Run(() =>
            {
                // The token was captured before Task.Run, so a later call that replaces the field
                // does not change which token this run watches.
                bool result = UpdatePrinter(printer, cancelToken);

                _cancelSource?.Dispose();
                _cancelSource = null;
                return result;
            });
        }

        /// <summary>
        /// Cancels, disposes and clears the current source. While the UDP loop runs, the token
        /// check throws and UpdatePrinter returns false. Once the MAC has been confirmed,
        /// cancelling has no effect, because the CPNPTrans steps below do not check the token.
        /// </summary>
        public void CancelUpdate()
        {
            _cancelSource?.Cancel();
            _cancelSource?.Dispose();
            _cancelSource = null;
        }

        /// <summary>
        /// Update printer info.
        /// </summary>
        /// <param name="printer">Printer to be updated</param>
        /// <returns>
        /// Result of success/failure<br/>
        /// True : Success<br/>
        /// false : Failure
        /// </returns>
        private bool UpdatePrinter(PrinterData printer, CancellationToken cancelToken)
        {
            // Start log
            DebugLog.Start(this);

            if (printer == null)
            {
                return false;
            }

            // isDeviceInfoAvailable becomes the return value and is set only at the end of the
            // fill-in block, so any early exit yields false.
            bool isMacAddressAvailable = false;
            bool isDeviceInfoAvailable = false;

            int searchCount = 0;

            IUdpClientEx udp = null;

            try
            {
                // The update uses its own UDP client, separate from the one the search pass has
                // open while awaiting this update.
                udp = DependencyService.Get<IUdpClientEx>(DependencyFetchTarget.NewInstance);
                udp.Open(Timeout, Timeout);

                // searchCount grows on a SocketException or a reply that fails to parse. Any other
                // exception leaves the loop through the outer catch with the MAC unconfirmed. The
                // loop also ends after the first complete reply, whether or not its MAC matches.
                while (searchCount < RetryCount)
                {
                    try
                    {
                        cancelToken.ThrowIfCancellationRequested();

                        // Sends the same request packets as a search, but only to
                        // printer.IpAddress. An unknown type throws a plain Exception that the
                        // inner catch does not handle, so the outer catch logs it and the update
                        // fails.
                        switch (printer.PrinterType)
                        {
                            case PrinterTypeConstans.PrinterType.MemoryPrinter:
                                udp.Send(CPNPDefines.PacketGetNicInfoMP, CPNPDefines.PacketGetNicInfoMP.Length, printer.IpAddress, 8609);
                                break;

                            case PrinterTypeConstans.PrinterType.PixiB:
                            case PrinterTypeConstans.PrinterType.SELPHY:
                                udp.Send(CPNPDefines.PacketGetNicInfo, CPNPDefines.PacketGetNicInfo.Length, printer.IpAddress, 8609);
                                break;

                            default:
                                throw new Exception("PrinterType Unknown.");
                        }

                        // A -1 result (no complete reply) counts as one attempt, and the request
                        // is resent.
                        if (CpnpReadForUdp(printer.PrinterType, udp, cancelToken) > 0)
                        {
                            Array.Copy(_receiveBuffer, 28, _ipAddress, 0, _ipAddress.Length);
                            Array.Copy(_receiveBuffer, 22, _macAddress, 0, _macAddress.Length);
                            string ipAddress = PrinterUtil.GetIpAddress(_ipAddress);
                            string macAddress = PrinterUtil.GetMacAddress(_macAddress);
                            DebugLog.Info(this, $"IP ({ipAddress}), MAC ({macAddress})");

                            // For example, a printer recorded with MAC M at IP A is confirmed when
                            // the reply carries M. Its IpAddress is then replaced with the address
                            // from the reply, which may differ from A.
                            if (printer.MacAddress == macAddress)
                            {
                                printer.IpAddress = ipAddress;
                                isMacAddressAvailable = true;
                            }
                            else
                            {
                                isMacAddressAvailable = false;
                            }
                            break;
                        }
                        searchCount++;
                    }
                    catch (SocketException)
                    {
                        searchCount++;
                    }
                }
            }
            catch (Exception ex)
            {
                DebugLog.Error(this, ex);
            }
            finally
            {
                // The UDP client is closed before the device queries below, which go through
                // CPNPTrans instead.
                udp?.Close();
            }

            // Everything below needs a confirmed MAC and talks to the printer at the IP address
            // taken from the reply.
            if (isMacAddressAvailable)
            {
                string deviceId = _trans.GetDeviceId(printer.IpAddress);
                // The device ID must be non-empty and carry the expected manufacturer in its MFG
                // field. A rejected printer keeps the IpAddress already written above.
                if (!IsValidDeviceId(deviceId))
                {
                    DebugLog.Info(this, $"Invalid deviceID.");
                    return false;
                }
                printer.DeviceId = deviceId;

                CPNPConnectless cpnpConnectless = _trans.GetConnectlessInfo(printer.IpAddress);
                // A missing connectless reply, or one without JPEG support, rejects the printer,
                // and the DeviceId stored above remains on it.
                if (cpnpConnectless == null || !cpnpConnectless.IsAvailableJpeg())
                {
                    return false;
                }

                // The model name is the value of the MDL key inside the device ID string.
                printer.ModelName = PrinterUtil.GetDeviceIdValue(printer.DeviceId, "MDL");
                printer.ConnectStatus = GetPrinterStatus(cpnpConnectless.PrinterStatus);
                printer.ExtFirmVersion = PrinterUtil.GetExtFirmVersion(cpnpConnectless.ExtFirmVersion);
                // TmpExtFirmVersion is reset to an empty string on every successful update.
                printer.TmpExtFirmVersion = string.Empty;
                printer.IntFirmVersion = PrinterUtil.GetIntFirmVersion(cpnpConnectless.IntFirmVersion);

                // Power and battery mapping differs by type. The case with only a break leaves
                // both fields as they were.
                switch (printer.PrinterType)
                {
                    case PrinterTypeConstans.PrinterType.MemoryPrinter:
                        printer.PowerInfo = GetPowerInfoQX10(cpnpConnectless.PowerInfo);
                        printer.CurrentBatteryLevel = GetBatteryLevelQX10(cpnpConnectless.BatteryLevel);
                        break;

                    case PrinterTypeConstans.PrinterType.PixiB:
                        break;

                    case PrinterTypeConstans.PrinterType.SELPHY:
                        printer.PowerInfo = GetPowerInfoCP2ndG(cpnpConnectless.PowerInfo);
                        printer.CurrentBatteryLevel = GetBatteryLevelCP2ndG(cpnpConnectless.BatteryLevel);
                        break;
                }

                isDeviceInfoAvailable = true;
            }

            // End log
            DebugLog.End(this);

            return isDeviceInfoAvailable;
        }

        /// <summary>
        /// Read data on UDP
        /// </summary>
        /// <param name="printerType">Printer type<param>
        /// <returns>
        /// Read data size
        /// -1    : No receive data
        /// other: Read data size
        /// <returns>
        private int CpnpReadForUdp(PrinterTypeConstans.PrinterType printerType, IUdpClientEx udp, CancellationToken cancelToken)
        {
            // Start log
            DebugLog.Start(this);

            // Works like the search code's assembly but allows at most five reads instead of ten.
            // It returns the total byte count once header plus payload have arrived, and -1
            // otherwise.
            int result = -1;
            int readDataSize = 0;
            int bufferTotalSize = 0;

            for (int i = 0; i < 5; i++)
            {
                if (cancelToken.IsCancellationRequested)
                {
                    break;
                }

                // Checked before each read, this compares bytes gathered by earlier reads with the
                // current length of _receiveBuffer, which an earlier extraction in this call may
                // have replaced.
                if (bufferTotalSize > _receiveBuffer.Length)
                {
                    DebugLog.Info(this, "Read buffer is not enough");
                    break;
                }

                byte[] readBuffer = udp.Receive();

                readDataSize = readBuffer.Length;
                // An empty datagram stops reading and leaves the result at -1.
                if (readDataSize < 1)
                {
                    break;
                }
                bufferTotalSize += readDataSize;

                byte[] originalBuffer = null;

                switch (printerType)
                {
                    case PrinterTypeConstans.PrinterType.MemoryPrinter:
                        originalBuffer = CPNPDefines.PacketGetNicInfoMPCheck;
                        break;

                    case PrinterTypeConstans.PrinterType.PixiB:
                    case PrinterTypeConstans.PrinterType.SELPHY:
                        originalBuffer = CPNPDefines.PacketGetNicInfoCheck;
                        break;
                }

                if (originalBuffer == null)
                {
                    break;
                }

                const int CPNP_HEADER_SIZE = 16;
                const int CPNP_INDEX_PACKETSIZE_0 = 12;
                const int CPNP_INDEX_PACKETSIZE_1 = 13;
                const int CPNP_INDEX_PACKETSIZE_2 = 14;
                const int CPNP_INDEX_PACKETSIZE_3 = 15;
                int packetSize = 0;

                if (bufferTotalSize >= originalBuffer.Length)
                {
                    byte[] extracted = PrinterUtil.Extract(originalBuffer, readBuffer, originalBuffer.Length);
                    if (extracted == null)
                    {
                        DebugLog.Info(this, "Invalid CPNP header.");
                        break;
                    }
                    _receiveBuffer = extracted;

                    // Big-endian length from bytes 12 to 15. For example, 00 00 00 20 gives 32, so
                    // the reply is complete once 32 + 16 = 48 bytes have arrived across this
                    // call's reads.
                    packetSize = PrinterUtil.ByteToU(_receiveBuffer[CPNP_INDEX_PACKETSIZE_0]) * 0x01000000
                        + PrinterUtil.ByteToU(_receiveBuffer[CPNP_INDEX_PACKETSIZE_1]) * 0x00010000
                        + PrinterUtil.ByteToU(_receiveBuffer[CPNP_INDEX_PACKETSIZE_2]) * 0x00000100
                        + PrinterUtil.ByteToU(_receiveBuffer[CPNP_INDEX_PACKETSIZE_3]);

                    if (bufferTotalSize >= (packetSize + CPNP_HEADER_SIZE))
                    {
                        result = bufferTotalSize;
                        break;
                    }
                }
            }

            // End log
            DebugLog.End(this);

            return result;
        }

        #endregion

        #region Mothod for device info

        /// <summary>
        /// Returns false for a null or empty ID, or when PrinterUtil.IsMatchDeviceId reports that
        /// the MFG key does not match the manufacturer constant. Returns true otherwise.
        /// </summary>
        private bool IsValidDeviceId(string deviceId)
        {
            const string manufacturer = "Selnevel";

            if (string.IsNullOrEmpty(deviceId))
            {
                return false;
            }

            if (!PrinterUtil.IsMatchDeviceId(deviceId, "MFG", manufacturer))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Maps 1 to Idle, 2 to Busy and 241 to Error. Every other code, including 0, becomes None.
        /// </summary>
        private PrinterConnectionStatus GetPrinterStatus(int printerStatus)
        {
            PrinterConnectionStatus printerConnectionStatus;
            switch (printerStatus)
            {
                case 1:
                    // Idle
                    printerConnectionStatus = PrinterConnectionStatus.Idle;
                    break;

                case 2:
                    // Printing
                    printerConnectionStatus = PrinterConnectionStatus.Busy;
                    break;

                case 241:
                    // Error
                    printerConnectionStatus = PrinterConnectionStatus.Error;
                    break;

                default:
                    printerConnectionStatus = PrinterConnectionStatus.None;
                    break;
            }

            return printerConnectionStatus;
        }

        /// <summary>
        /// Accepts codes 0 to 3. Anything else, such as 4 or -1, maps to LevelUnknown.
        /// </summary>
        private BatteryLevelType GetBatteryLevelQX10(int batteryLevel)
        {
            BatteryLevelType level;

            switch (batteryLevel)
            {
                case 0:
                    level = BatteryLevelType.Level0;
                    break;

                case 1:
                    level = BatteryLevelType.Level1;
                    break;

                case 2:
                    level = BatteryLevelType.Level2;
                    break;

                case 3:
                    level = BatteryLevelType.Level3;
                    break;

                default:
                    level = BatteryLevelType.LevelUnknown;
                    break;
            }

            return level;
        }

        /// <summary>
        /// Same as GetBatteryLevelQX10 but also accepts 4 as Level4. Codes of 5 or more, and
        /// negative codes, give LevelUnknown.
        /// </summary>
        private BatteryLevelType GetBatteryLevelCP2ndG(int batteryLevel)
        {
            BatteryLevelType level;

            switch (batteryLevel)
            {
                case 0:
                    level = BatteryLevelType.Level0;
                    break;

                case 1:
                    level = BatteryLevelType.Level1;
                    break;

                case 2:
                    level = BatteryLevelType.Level2;
                    break;

                case 3:
                    level = BatteryLevelType.Level3;
                    break;

                case 4:
                    level = BatteryLevelType.Level4;
                    break;

                default:
                    level = BatteryLevelType.LevelUnknown;
                    break;
            }

            return level;
        }


        /// <summary>
        /// Only code 2 gives VBUSPPowered. Every other value, including unknown codes, is reported
        /// as BatteryPowered.
        /// </summary>
        private PowerInfoType GetPowerInfoQX10(int powerInfo)
        {
            PowerInfoType result = PowerInfoType.BatteryPowered;

            if (powerInfo == 2)
            {
                result = PowerInfoType.VBUSPPowered;
            }

            return result;
        }

        /// <summary>
        /// Only code 1 gives BatteryPowered, and every other value defaults to AdapterPowered. This
        /// is the reverse of the default in GetPowerInfoQX10.
        /// </summary>
        private PowerInfoType GetPowerInfoCP2ndG(int powerInfo)
        {
            PowerInfoType result = PowerInfoType.AdapterPowered;

            if (powerInfo == 1)
            {
                result = PowerInfoType.BatteryPowered;
            }

            return result;
        }
        #endregion
    }
}
