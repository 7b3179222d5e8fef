/*
 * Refreshes a printer record over the network. UpdateAsync runs Update on a worker thread, and
 * Update sends a NIC-info probe by UDP to the printer's stored IP on port 8609 and reads the reply
 * through CpnpReadForUdp. CpnpReadForUdp leaves the reply array in _receiveBuffer, from which
 * Update copies the MAC at offset 22 and the IP at offset 28. Only when that MAC equals
 * printer.MacAddress is the IP taken over; then _cpnpTrans is asked for the device ID and the
 * connectionless info, which fill the model, status, power, battery and firmware fields.
 * _receiveBuffer and the address arrays are instance fields, so calls on one instance share them.
 */
using System;
using System.Net.Sockets;
using System.Threading.Tasks;
using FENLEDEX.Constants;
using FENLEDEX.Library.Log;
using FENLEDEX.Models.Printer.PrinterProtocol.CPNP;
using FENLEDEX.Models.Printer.PrinterProtocol.Socket;
using Xamarin.Forms;

namespace FENLEDEX.Models.Printer
{
    public class QX10Update
    {
        /// <summary>
        /// Starts as a 4096-byte array but is replaced by the received datagram whenever a reply
        /// header matches, so afterwards its length is that reply's length.
        /// </summary>
        byte[] _receiveBuffer = new byte[4096];
        byte[] _macAddress = new byte[6];
        byte[] _ipAddress = new byte[4];
        /// <summary>
        /// Limits both the receive attempts in CpnpReadForUdp and the send attempts in Update.
        /// </summary>
        private const int RetryCount = 5;
        private const int Timeout = 1000; //ms
        /// <summary>
        /// The first 16 bytes of a reply form a header whose last four bytes hold the payload
        /// length.
        /// </summary>
        private const int HeaderLength = 16;
        /// <summary>
        /// At least 32 bytes are needed because Update copies four IP bytes from offset 28, and the
        /// last of these sits at index 31.
        /// </summary>
        private const int NicInfoMinLength = 32;

        CPNPTrans _cpnpTrans = new CPNPTrans();

        public Task<bool> UpdateAsync(Printer printer)
        {
            // Runs the blocking UDP exchange and the CPNP queries on a thread-pool thread; the
            // task's result is Update's return value.
            return Task.Run(() => Update(printer));
        }

        /// <summary>
        /// Returns the total number of bytes received once a complete, well-formed reply is in
        /// _receiveBuffer. It returns -1 when the attempts run out, when a receive returns nothing,
        /// when the header does not match, or when the reply is shorter than NicInfoMinLength.
        /// </summary>
        private int CpnpReadForUdp(IUdpClientEx udp)
        {
            DebugLog.Start(this);

            int retValue = -1;
            int length, recvLen;
            int retry;
            length = 0;
            // Each pass makes one Receive call, so at most RetryCount datagrams are read.
            for (retry = 0; retry < RetryCount; retry++)
            {
                if (length > _receiveBuffer.Length)
                {
                    DebugLog.Info(this, "Read buffer is not enough");
                    break;
                }
                byte[] receiveBuffer = udp.Receive();
                recvLen = receiveBuffer == null ? 0 : receiveBuffer.Length;
                // A null or empty receive ends the loop with -1.
                if (recvLen < 1)
                {
                    break;
                }
                length += recvLen;
                // Datagrams shorter than this are only added to length, and the loop reads again.
                if (recvLen >= CPNPDefines.PacketGetNicInfoMPCheck.Length && recvLen >= HeaderLength)
                {
                    //Cut header length
                    byte[] extracted = Util.Extract(CPNPDefines.PacketGetNicInfoMPCheck, receiveBuffer, CPNPDefines.PacketGetNicInfoMPCheck.Length);
                    // Extract returns the same array when its leading bytes equal
                    // PacketGetNicInfoMPCheck and null otherwise; a mismatch ends the read with
                    // -1.
                    if (extracted == null)
                    {
                        DebugLog.Info(this, "Invalid CPNP header.");
                        break;
                    }
                    _receiveBuffer = extracted;
                    // Big-endian payload length from header bytes 12–15. For example, 00 00 00 14
                    // gives 20, so the reply counts as complete once 36 bytes have arrived.
                    recvLen = Util.ByteToU(_receiveBuffer[12]) * 16777216 + Util.ByteToU(_receiveBuffer[13]) * 65536
                      + Util.ByteToU(_receiveBuffer[14]) * 256 + Util.ByteToU(_receiveBuffer[15]);
                    // length counts all datagrams read so far, so a reply split over several
                    // receives can still pass this check. Until it does, the loop reads again.
                    if (length >= recvLen + HeaderLength)
                    {
                        if (_receiveBuffer.Length < NicInfoMinLength)
                        {
                            DebugLog.Info(this, "Short CPNP response.");
                            break;
                        }
                        // The byte count is always positive here, and Update tests it with > 0.
                        retValue = length;
                        break;
                    }
                }
            }

            DebugLog.End(this);
            return retValue;
        }

        private bool Update(Printer printer)
        {
            DebugLog.Start(this);

            bool result = false;
            bool retValue = false;

            int retry = 0;

            IUdpClientEx udpClient = null;
            try
            {
                // A fresh client is created on each call and closed in the finally block, whether
                // the exchange succeeds or throws.
                udpClient = DependencyService.Get<IUdpClientEx>(DependencyFetchTarget.NewInstance);
                // Both arguments use the 1000 ms Timeout constant.
                udpClient.Open(Timeout, Timeout);
                // A SocketException or a reply that fails to parse counts as a retry, and the probe
                // is sent again until the retries are used up.
                while (retry < RetryCount)
                {
                    try
                    {
                        // The probe goes to the address already stored on the printer, and the
                        // reply is accepted only if the MAC it reports matches.
                        udpClient.Send(CPNPDefines.PacketGetNicInfoMP, CPNPDefines.PacketGetNicInfoMP.Length, printer.IpAddress, 8609);
                        if (CpnpReadForUdp(udpClient) > 0)
                        {
                            // These offsets count from the start of the reply, header included:
                            // MAC bytes are 22–27 and IPv4 bytes are 28–31. Util formats them as
                            // colon-separated hex and dotted decimal.
                            Array.Copy(_receiveBuffer, 28, _ipAddress, 0, _ipAddress.Length);
                            Array.Copy(_receiveBuffer, 22, _macAddress, 0, _macAddress.Length);
                            string ipAddress = Util.GetIpAddress(_ipAddress);
                            string macAddress = Util.GetMacAddress(_macAddress);
                            DebugLog.Info(this, "IP: " + ipAddress + " MAC: " + macAddress);
                            // This is plain string equality, so it only matches a stored MAC in
                            // the same uppercase, colon-separated form that GetMacAddress
                            // produces.
                            if (printer.MacAddress == macAddress)
                            {
                                printer.IpAddress = ipAddress;
                                result = true;
                            }
                            else
                            {
                                result = false;
                            }
                            // Any parsed reply ends the loop; a MAC mismatch is not retried and
                            // leaves result false.
                            break;
                        }
                        // Only a failed or incomplete read spends a retry here.
                        retry++;
                    }
                    catch (SocketException)
                    {
                        retry++;
                    }
                }
            }
            catch (Exception ex)
            {
                // Other exceptions end the attempt with result still false, so the method returns
                // false once the socket is closed.
                DebugLog.Error(this, ex, "");
            }
            finally
            {
                if (udpClient != null)
                    udpClient.Close();
            }

            // The follow-up queries run only after the UDP socket is closed, and they go to the IP
            // address just confirmed.
            if (result == true)
            {
                string deviceId = _cpnpTrans.GetDeviceId(printer.IpAddress);
                // A missing device ID, or a manufacturer entry that does not match, aborts with
                // false and leaves printer.DeviceId unchanged.
                if (!IsValidDeviceId(deviceId))
                {
                    DebugLog.Info(this, "Invalid device.");
                    result = false;
                    return result;
                }

                printer.DeviceId = deviceId;

                CPNPConnectless connlessInfo = _cpnpTrans.GetConnectlessInfo(printer.IpAddress);
                // Missing connectionless info, or info without JPEG support, also yields false,
                // even though DeviceId has already been stored.
                if (connlessInfo == null || !connlessInfo.IsAvailableJpeg())
                {
                    result = false;
                    return result;
                }

                // Takes the MDL entry of the device ID, or an empty string if there is none.
                printer.ModelName = Util.ParseDeviceId(printer.DeviceId, "MDL");
                printer.ConnectStatus = GetPrinterStatus(connlessInfo.PrinterStatus);
                printer.PowerInfo = GetPowerInfo(connlessInfo.PowerInfo);
                printer.CurrentBatteryLevel = GetBatteryLevel(connlessInfo.BatteryLevel);
                printer.ExtFirmVersion = Util.GetExtFirmVersion(connlessInfo.ExtFirmVersion);
                printer.IntFirmVersion = Util.GetIntFirmVersion(connlessInfo.IntFirmVersion);
                // retValue becomes true only after every printer field has been filled.
                retValue = true;
            }

            DebugLog.End(this);
            return retValue;
        }

        private bool IsValidDeviceId(string deviceId)
        {
            // Null is rejected first because ParseDeviceId splits the string and would throw on
            // null.
            if (deviceId == null)
            {
                return false;
            }

            // Compares the MFG entry against the expected manufacturer literal by exact,
            // case-sensitive equality. An ID without an MFG entry yields "" and fails.
            if (!Util.ParseDeviceId(deviceId, "MFG", "Selnevel"))
            {
                return false;
            }

            return true;
        }

        private PrinterConstatns.PrinterConnectionStatus GetPrinterStatus(int printerStatus)
        {
            PrinterConstatns.PrinterConnectionStatus result = PrinterConstatns.PrinterConnectionStatus.None;

            // Only 0x01, 0x02 and 0xF1 are recognised; any other code, such as 0x03, becomes None.
            switch (printerStatus)
            {
                case 0x01:
                    result = PrinterConstatns.PrinterConnectionStatus.Idle;
                    break;
                case 0x02:
                    result = PrinterConstatns.PrinterConnectionStatus.Busy;
                    break;
                case 0xF1:
                    result = PrinterConstatns.PrinterConnectionStatus.Error;
                    break;
                default:
                    result = PrinterConstatns.PrinterConnectionStatus.None;
                    break;
            }

            return result;
        }

        private PrinterConstatns.BatteryLevelType GetBatteryLevel(int batteryLevel)
        {
            PrinterConstatns.BatteryLevelType result = PrinterConstatns.BatteryLevelType.LevelUnknown;

            // Levels 0–3 map one to one; anything else, such as 255, becomes LevelUnknown.
            switch (batteryLevel)
            {
                case 0:
                    result = PrinterConstatns.BatteryLevelType.Level0;
                    break;
                case 1:
                    result = PrinterConstatns.BatteryLevelType.Level1;
                    break;
                case 2:
                    result = PrinterConstatns.BatteryLevelType.Level2;
                    break;
                case 3:
                    result = PrinterConstatns.BatteryLevelType.Level3;
                    break;
                default:
                    result = PrinterConstatns.BatteryLevelType.LevelUnknown;
                    break;
            }

            return result;
        }

        private PrinterConstatns.PowerInfoType GetPowerInfo(int powerInfo)
        {
            PrinterConstatns.PowerInfoType result = PrinterConstatns.PowerInfoType.BatteryPowered;

            // Only 0x02 selects VBUSPPowered; every other value, including 0, counts as battery
            // powered.
            if(powerInfo == 0x02)
            {
                result = PrinterConstatns.PowerInfoType.VBUSPPowered;
            }
            return result;
        }

    }
}
