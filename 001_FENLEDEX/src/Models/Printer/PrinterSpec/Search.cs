/*
 * Looks for printers on the local network by sending a CPNP NIC-info request over UDP and turning
 * each valid reply into a PrinterData that is reported through a callback. SearchAsync runs passes
 * of SearchAndUpdatePrinter on a thread-pool task until its cancellation token fires, and
 * CancelSearch is the way to fire it. Each pass opens a fresh UDP client, sends the request to the
 * broadcast address or to a given address, and reads replies with CpnpReadForUdp, which leaves an
 * assembled reply in _receiveBuffer. Addresses are then cut from fixed offsets of that buffer and
 * handed to the shared Update instance, which must confirm the printer before OnFind is called.
 */
using System;
using System.Net;
using System.Threading;
using System.Threading.Tasks;

using Xamarin.Forms;

using FENLEDEX.Library.Constants;
using FENLEDEX.Library.Log;
using FENLEDEX.Models.Printer.PrinterProtocol.CPNP;
using FENLEDEX.Models.Printer.PrinterProtocol.Socket;

namespace FENLEDEX.Models.Printer.PrinterSpec
{
    /// <summary>
    /// Instance state (_receiveBuffer, the two address arrays, _update and _cancelSource) is shared
    /// by every pass and every call on the same object. CpnpReadForUdp replaces _receiveBuffer with
    /// each extracted reply rather than filling the original array.
    /// </summary>
    public class Search
    {
        #region Declaration

        /// <summary>
        /// Count of Retry to send broadcast
        /// </summary>
        private const int SearchRetryCount = 5;

        /// <summary>
        /// Count of Retry to receive data
        /// </summary>
        private const int ReceiveRetryCount = 3;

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
        /// Update class to get printer information
        /// </summary>
        private Update _update = new Update();

        /// <summary>
        /// Token to cancel searching
        /// </summary>
        private CancellationTokenSource _cancelSource;

        #endregion

        #region Method

        /// <summary>
        /// Exec broadcast of CPNP, and get Printer Data List.
        /// </summary>
        /// <param name="printerType">Type of printer(PixiB, SELPHY, MP)</param>
        /// <param name="searchAddress">Target ip address</param>
        /// <param name="OnFind">Callback method executed when a printer found</param>
        /// <returns>Task of the search</returns>
        public Task SearchAsync(PrinterTypeConstans.PrinterType printerType, string searchAddress, Action<PrinterData> OnFind)
        {
            CancellationTokenSource cancelSource = new CancellationTokenSource();
            _cancelSource = cancelSource;
            // The token is taken once, before the task starts, so the loop keeps watching this
            // search's token even after the field is replaced or cleared.
            CancellationToken cancelToken = cancelSource.Token;

            // The returned task completes only after cancellation. Passes run back to back with no
            // delay, and each pass catches its own exceptions, so an error in one pass does not
            // end the search.
            return Task.Run(async () =>
            {
                // Start log
                DebugLog.Start(this);

                while (!cancelToken.IsCancellationRequested)
                {
                    // Each pass builds its own UDP client and returns when its send and receive
                    // loops finish or when cancellation is seen.
                    await SearchAndUpdatePrinter(printerType, searchAddress, OnFind, cancelToken);
                }

                // CancelSearch or a newer search may already have cleared or replaced the source,
                // so only this search's own source is released here.
                if (Interlocked.CompareExchange(ref _cancelSource, null, cancelSource) == cancelSource)
                {
                    cancelSource.Dispose();
                }

                // End log
                DebugLog.End(this);
            });
        }

        /// <summary>
        /// Cancel current searching printer
        /// </summary>
        /// <returns>void</returns>
        public void CancelSearch()
        {
            // Cancel comes before Dispose so the running loop sees IsCancellationRequested on its
            // copied token. Clearing the field afterwards makes the search task's CompareExchange
            // fail, so that task does not dispose the source again.
            _cancelSource?.Cancel();
            _cancelSource?.Dispose();
            _cancelSource = null;
        }

        #endregion



        #region Private method

        /// <summary>
        /// Checks if printer exists on the network, 
        /// and add a printer to list if it exists.
        /// </summary>
        /// <param name="printerType">Type of printer(PixiB, SELPHY, MP)</param>
        /// <returns>Task of the search</returns>
        private async Task SearchAndUpdatePrinter(PrinterTypeConstans.PrinterType printerType, string searchAddress, Action<PrinterData> OnFind, CancellationToken cancelToken)
        {
            // Start log
            DebugLog.Start(this);

            // Declared outside the try so the finally block can close whatever client was created,
            // including when Open or Send throws.
            IUdpClientEx udp = null;

            try
            {
                // NewInstance asks the Xamarin dependency service for a new client on each pass
                // rather than a shared one.
                udp = DependencyService.Get<IUdpClientEx>(DependencyFetchTarget.NewInstance);
                udp.Open(Timeout, Timeout);

                string searchIp;
                if (string.IsNullOrEmpty(searchAddress))
                {
                    searchIp = IPAddress.Broadcast.ToString();
                }
                else
                {
                    searchIp = searchAddress;
                }

                int searchCount = 0;
                // Up to SearchRetryCount (5) sends per pass. After each send, the inner loop keeps
                // reading replies.
                while (searchCount < SearchRetryCount)
                {
                    cancelToken.ThrowIfCancellationRequested();

                    // The request packet depends on the printer type: MemoryPrinter has its own
                    // packet and the other two types share one. Any other value throws, and the
                    // outer catch logs it, ending the pass.
                    switch (printerType)
                    {
                        case PrinterTypeConstans.PrinterType.MemoryPrinter:
                            udp.Send(CPNPDefines.PacketGetNicInfoMP, CPNPDefines.PacketGetNicInfoMP.Length, searchIp, 8609);
                            break;

                        case PrinterTypeConstans.PrinterType.PixiB:
                        case PrinterTypeConstans.PrinterType.SELPHY:
                            udp.Send(CPNPDefines.PacketGetNicInfo, CPNPDefines.PacketGetNicInfo.Length, searchIp, 8609);
                            break;

                        default:
                            throw new Exception("PrinterType Unknown.");
                    }

                    int receiveCount = 0;
                    // receiveCount grows only in the catch below, so this loop ends after three
                    // reads or updates have thrown, or when the cancellation check above throws. A
                    // read that returns -1 without throwing simply reads again.
                    while (receiveCount < ReceiveRetryCount)
                    {
                        cancelToken.ThrowIfCancellationRequested();

                        try
                        {
                            // A positive result means a complete reply now sits in _receiveBuffer.
                            if (CpnpReadForUdp(printerType, udp, cancelToken) > 0)
                            {
                                // Bytes 28 to 31 of the reply are taken as the IPv4 address and
                                // bytes 22 to 27 as the MAC. They are copied into the fixed-size
                                // arrays before being formatted to strings.
                                Array.Copy(_receiveBuffer, 28, _ipAddress, 0, _ipAddress.Length);
                                Array.Copy(_receiveBuffer, 22, _macAddress, 0, _macAddress.Length);
                                string ipAddress = PrinterUtil.GetIpAddress(_ipAddress);
                                string macAddress = PrinterUtil.GetMacAddress(_macAddress);
                                DebugLog.Info(this, $"IP ({ipAddress}), MAC ({macAddress})");
                                if (ipAddress != null && macAddress != null)
                                {
                                    PrinterData printer = new PrinterData
                                    {
                                        PrinterType = printerType,
                                        IpAddress = ipAddress,
                                        MacAddress = macAddress,
                                    };

                                    // Update re-queries the printer at the reported IP and fills
                                    // in its details, and OnFind runs only if that succeeds.
                                    // OnFind runs on the search's background thread, and it runs
                                    // for every such reply, so a printer that answers more than
                                    // once is reported more than once.
                                    if (await _update.UpdateAsync(printer))
                                    {
                                        OnFind(printer);
                                    }

                                    DebugLog.Info(this, $"Found Printer: ModelName ({printer.ModelName})");
                                }
                            }
                        }
                        catch
                        {
                            receiveCount++;
                        }
                    }

                    searchCount++;
                }
            }
            catch(OperationCanceledException ex)
            {
                // Cancellation from ThrowIfCancellationRequested ends up here and is only logged.
                // SearchAndUpdatePrinter then returns normally, and the while loop in SearchAsync
                // sees the token and stops.
                DebugLog.Error(this, ex);
            }
            catch (Exception ex)
            {
                DebugLog.Error(this, ex);
            }
            finally
            {
                // The client is closed on every exit path, so the next pass starts with a new one.
                udp?.Close();
            }

            // End log
            DebugLog.End(this);
        }

        /// <summary>
        /// Read data on UDP
        /// </summary>
        /// <param name="printerType">Printer type<param>
        /// <param name="cancelToken"><param>
        /// <returns>
        /// Read data size
        /// -1    : No receive data
        /// other: Read data size
        /// <returns>
        private int CpnpReadForUdp(PrinterTypeConstans.PrinterType printerType, IUdpClientEx udp, CancellationToken cancelToken)
        {
            // Start log
            DebugLog.Start(this);

            // Returns -1 unless a complete reply is assembled within ten reads. A cancelled token,
            // an empty datagram, an unknown printer type or a failed header extraction all end the
            // reads early with -1.
            int result = -1;
            int readDataSize = 0;
            int bufferTotalSize = 0;

            for (int i = 0; i < 10; i++)
            {
                if (cancelToken.IsCancellationRequested)
                {
                    break;
                }

                if (bufferTotalSize > _receiveBuffer.Length)
                {
                    DebugLog.Info(this, "Read buffer is not enough");
                    break;
                }

                byte[] readBuffer = udp.Receive();

                readDataSize = readBuffer.Length;
                if (readDataSize < 1)
                {
                    break;
                }
                // bufferTotalSize counts all bytes received in this call, across datagrams.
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

                // Nothing is parsed until at least as many bytes as the check pattern's length
                // have arrived.
                if (bufferTotalSize >= originalBuffer.Length)
                {
                    // Extract receives the check pattern and only the latest datagram; a null
                    // result is treated as a header mismatch.
                    byte[] extracted = PrinterUtil.Extract(originalBuffer, readBuffer, originalBuffer.Length);
                    if(extracted == null)
                    {
                        DebugLog.Info(this, "Invalid CPNP header.");
                        break;
                    }
                    _receiveBuffer = extracted;

                    // Bytes 12 to 15 form a big-endian payload length. For example, 00 00 01 04
                    // gives 0x104 = 260.
                    packetSize = PrinterUtil.ByteToU(_receiveBuffer[CPNP_INDEX_PACKETSIZE_0]) * 0x01000000
                        + PrinterUtil.ByteToU(_receiveBuffer[CPNP_INDEX_PACKETSIZE_1]) * 0x00010000
                        + PrinterUtil.ByteToU(_receiveBuffer[CPNP_INDEX_PACKETSIZE_2]) * 0x00000100
                        + PrinterUtil.ByteToU(_receiveBuffer[CPNP_INDEX_PACKETSIZE_3]);

                    // The 16-byte header is added to the payload length, so with 260 the reply
                    // counts as complete once 276 bytes have arrived. A shorter total sends the
                    // loop on to read another datagram.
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
    }
}
