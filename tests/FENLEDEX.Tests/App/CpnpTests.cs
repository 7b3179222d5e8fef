/*
 * Exercises the CPNP printer protocol, with the test answering in the printer's place through
 * FakeSockets. Reply, Printer and Connectless build the UDP answers that Search reads while it
 * finds a printer and fills in its details. Block builds 64-byte status blocks, which
 * CPNPConnected parses and StatusProbe turns into the PrinterStatus the app acts on. The transfer
 * tests feed status blocks to CPNPTrans and take apart the bytes it writes to the TCP output.
 * FakeSockets keeps its state in static fields, so these tests rely on the App collection running
 * them one at a time.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using FENLEDEX.Models.Printer;
using FENLEDEX.Models.Printer.PrinterProtocol.CPNP;
using FENLEDEX.Models.Printer.PrinterSpec;
using Xunit;
using static FENLEDEX.Constants.PrinterConstants;
using static FENLEDEX.Library.Constants.PrinterTypeConstans;
using StatusType = FENLEDEX.Models.Printer.PrinterStatus.StatusType;
using ReturnableErrorType = FENLEDEX.Models.Printer.PrinterStatus.ReturnableErrorType;

namespace FENLEDEX.Tests.AppTests
{
    /// <summary>The printer protocol (printer-protocol.md §1.3-1.5), the test playing the printer.</summary>
    [Collection("App")]
    public class CpnpTests
    {
        /// <summary>
        /// The MAC placed in the NIC reply; Search is expected to format it as colon-separated
        /// upper-case hex.
        /// </summary>
        private static readonly byte[] Mac = { 0x00, 0x1A, 0x2B, 0x3C, 0x4D, 0x5E };

        /// <summary>UDP reply: "CPNP", 0x81, the request's command letter, its id, big-endian payload length.</summary>
        private static byte[] Reply(byte[] request, byte[] payload)
        {
            // A 16-byte header comes first, then the payload. Copying the command letter (byte 5)
            // and the id (bytes 8 and 9) from the request is what lets the search match a reply to
            // its request. The length goes in bytes 14 and 15 big-endian, so a 512-byte payload
            // gives 0x02, 0x00.
            var reply = new byte[16 + payload.Length];
            Encoding.ASCII.GetBytes("CPNP").CopyTo(reply, 0);
            reply[4] = 0x81;
            reply[5] = request[5];
            reply[8] = request[8];
            reply[9] = request[9];
            reply[14] = (byte)(payload.Length >> 8);
            reply[15] = (byte)payload.Length;
            payload.CopyTo(reply, 16);
            return reply;
        }

        /// <summary>
        /// Connectionless info block of 512 bytes; only the offsets set here matter, and the rest
        /// stay zero.
        /// </summary>
        private static byte[] Connectless()
        {
            var info = new byte[512];
            info[0] = 0x01;                                   // idle
            info[66] = 2;                                     // QX: VBUS power
            info[67] = 2;                                     // battery level 2
            Encoding.ASCII.GetBytes("1234").CopyTo(info, 80); // ext firmware
            info[84] = 1;                                     // int firmware 1.2
            info[86] = 2;
            // These shorts are written in host byte order, little-endian on usual hosts. 136 and
            // 138 are the maximum picture width and height, and 5000 lets every size used here
            // pass.
            BitConverter.GetBytes((short)1).CopyTo(info, 132);
            BitConverter.GetBytes((short)1).CopyTo(info, 134);
            BitConverter.GetBytes((short)5000).CopyTo(info, 136);
            BitConverter.GetBytes((short)5000).CopyTo(info, 138);
            info[144] = 0x01;                                 // JPEG
            return info;
        }

        /// <summary>
        /// Answers by the command letter in byte 5. An unknown letter gets null, which FakeSockets
        /// turns into a receive timeout.
        /// </summary>
        private static byte[] Printer(byte[] request)
        {
            switch ((char)request[5])
            {
                case 'M':
                    var nic = new byte[16];
                    Mac.CopyTo(nic, 6);
                    new byte[] { 127, 0, 0, 2 }.CopyTo(nic, 12);
                    return Reply(request, nic);
                case 'R':
                    // The two bytes before the key:value; text are left zero; the MDL field
                    // becomes the model name QX10.
                    return Reply(request, new byte[2].Concat(Encoding.ASCII.GetBytes("MFG:Selnevel;MDL:QX10;CMD:JPEG;")).ToArray());
                case 'r':
                    return Reply(request, Connectless());
                default:
                    return null;
            }
        }

        /// <summary>64-byte status block, little-endian fields at the offsets of §1.4.</summary>
        internal static byte[] Block(long deviceStatus, long error, int battery = 3, long request = 0, long retry = 0, long offset = 0, long size = 0)
        {
            // Fields are little-endian: the device status as a ushort at 0x08, the battery as one
            // byte at 0x0B, then the error, request, retry, offset and size as uints from 0x0C to
            // 0x1C. Byte 1 stays zero, which the status-block test shows is what marks a status
            // block.
            var block = new byte[64];
            BitConverter.GetBytes((ushort)deviceStatus).CopyTo(block, 0x08);
            block[0x0B] = (byte)battery;
            BitConverter.GetBytes((uint)error).CopyTo(block, 0x0C);
            BitConverter.GetBytes((uint)request).CopyTo(block, 0x10);
            BitConverter.GetBytes((uint)retry).CopyTo(block, 0x14);
            BitConverter.GetBytes((uint)offset).CopyTo(block, 0x18);
            BitConverter.GetBytes((uint)size).CopyTo(block, 0x1C);
            return block;
        }

        /// <summary>Searches 127.0.0.1 with the test playing the printer; the printer found (the search is
        /// cancelled on it), or null.</summary>
        private static async Task<PrinterData> FindPrinter()
        {
            // The callback cancels the search on the first printer it finds, so the task ends
            // without waiting for the whole search.
            var search = new Search();
            PrinterData found = null;
            var task = search.SearchAsync(PrinterType.MemoryPrinter, "127.0.0.1", p =>
            {
                found = p;
                search.CancelSearch();
            });
            // A search that never finishes fails after 20 seconds instead of hanging the run.
            // found can still be null if the search ends without calling back.
            Assert.Same(task, await Task.WhenAny(task, Task.Delay(20000)));
            return found;
        }

        [Fact]
        public async Task Search_finds_the_printer_and_reads_its_details()
        {
            using (FakeSockets.Install(Printer))
            {
                var found = await FindPrinter();

                Assert.NotNull(found);
                var first = FakeSockets.Sent[0];
                // The first request is a NIC-info broadcast to the searched address on UDP port
                // 8609, with the header CPNP, version byte 0x01 and 'M'.
                Assert.Equal(("127.0.0.1", 8609), (first.Ip, first.Port));
                Assert.Equal(new byte[] { (byte)'C', (byte)'P', (byte)'N', (byte)'P', 0x01, (byte)'M' }, first.Request.Take(6));
                // NIC info (search, then update at the address the reply gave), device id, connectionless info
                Assert.Equal("MMRr", new string(FakeSockets.Sent.Select(s => (char)s.Request[5]).ToArray()));
                Assert.All(FakeSockets.Sent.Skip(1), s => Assert.Equal("127.0.0.2", s.Ip));
                Assert.Equal("127.0.0.2", found.IpAddress);
                Assert.Equal("00:1A:2B:3C:4D:5E", found.MacAddress);
                Assert.Equal("QX10", found.ModelName);
                Assert.Equal(PrinterConnectionStatus.Idle, found.ConnectStatus);
                Assert.Equal("1.2.3.4", found.ExtFirmVersion);
                Assert.Equal("1.2", found.IntFirmVersion);
                Assert.Equal(BatteryLevelType.Level2, found.CurrentBatteryLevel);
                Assert.Equal(PowerInfoType.VBUSPPowered, found.PowerInfo);
            }
        }

        /// <summary>A reply with another header (the answer to another request) is passed over; the next one is read.</summary>
        [Fact]
        public async Task Search_reads_on_after_a_reply_with_another_header()
        {
            // Only the first 'M' reply gets another command letter, so it no longer matches its
            // request; every later reply is correct, and the search must get past the bad one to
            // reach the MAC.
            var first = true;
            using (FakeSockets.Install(request =>
            {
                var reply = Printer(request);
                if (first && (char)request[5] == 'M')
                {
                    first = false;
                    reply[5] = (byte)'R';
                }
                return reply;
            }))
            {
                var found = await FindPrinter();
                Assert.Equal("00:1A:2B:3C:4D:5E", found?.MacAddress);
            }
        }

        [Fact]
        public void Status_block_fields_and_requests_are_read()
        {
            // Request 0x0002FF01 is an OC data request and not a print data request, while
            // 0x00020002 below is a print data request. Retry, offset and size come back as
            // DataRequestRetry, ExtraDataRequest and ExtraDataRequest2.
            var block = Block(0xFF03, 0, 2, 0x0002FF01, 7, 0x12345, 0x800);
            // The ints at 0x20 and 0x24 are read as PrintedNum and SpooledNum.
            BitConverter.GetBytes(3).CopyTo(block, 0x20);
            BitConverter.GetBytes(4).CopyTo(block, 0x24);
            var status = new CPNPConnected(block, 64);
            Assert.True(status.IsReceived);
            Assert.Equal((0xFF03L, 2, 7L, 0x12345L, 0x800L, 3, 4), (status.DeviceStatus, status.BatteryLevel, status.DataRequestRetry, status.ExtraDataRequest, status.ExtraDataRequest2, status.PrintedNum, status.SpooledNum));
            Assert.True(status.IsOCDataRequest());
            Assert.False(status.IsPrintDataRequest());
            Assert.True(new CPNPConnected(Block(0, 0, request: 0x00020002), 64).IsPrintDataRequest());

            // With byte 1 non-zero the block is not taken as status, and the fields keep their
            // defaults: battery 255 and data request 0.
            block[1] = 1; // not a status block
            var other = new CPNPConnected(block, 64);
            Assert.False(other.IsReceived);
            Assert.Equal((255, 0L), (other.BatteryLevel, other.DataRequest));
            // A received length of 63, one byte short of the block, is also not a status block.
            Assert.False(new CPNPConnected(Block(0xFF03, 0), 63).IsReceived);
        }

        /// <summary>
        /// Subclassing BasePrintSendOperation gives the test access to UpdatePrinterStatus and
        /// _printerStatus without a connection.
        /// </summary>
        private sealed class StatusProbe : BasePrintSendOperation
        {
            public FENLEDEX.Models.Printer.PrinterStatus Apply(byte[] block)
            {
                UpdatePrinterStatus(new CPNPConnected(block, block.Length));
                return _printerStatus;
            }
        }

        /// <summary>
        /// Each row maps device status, error and battery to the status, returnable error and
        /// battery level. Device status 0xFF03 alone means Printing, but with error 0x4FF03 it
        /// becomes LowBattery, so the error wins. A battery of 255 gives LevelUnknown.
        /// </summary>
        [Theory]
        [InlineData(0xFF03, 0, 2, StatusType.Printing, ReturnableErrorType.None, BatteryLevelType.Level2)]
        [InlineData(0xFF04, 0, 3, StatusType.HeatWaiting, ReturnableErrorType.None, BatteryLevelType.Level3)]
        [InlineData(0x202, 0, 255, StatusType.Firmup, ReturnableErrorType.None, BatteryLevelType.LevelUnknown)]
        [InlineData(0xFF0D, 0x10201, 1, StatusType.ResumeWaiting, ReturnableErrorType.InkEnd, BatteryLevelType.Level1)]
        [InlineData(0xFF0C, 0x10A, 1, StatusType.ErrorPausing, ReturnableErrorType.PaperPickWait, BatteryLevelType.Level1)]
        [InlineData(0xFF10, 0x10109, 4, StatusType.ReturnableError, ReturnableErrorType.CoverOpen, BatteryLevelType.Level4)]
        [InlineData(0xFF03, 0xFF0104, 0, StatusType.NotReturnableError, ReturnableErrorType.None, BatteryLevelType.Level0)]
        [InlineData(0xFF03, 0x4FF03, 0, StatusType.LowBattery, ReturnableErrorType.None, BatteryLevelType.Level0)]
        public void Status_block_gives_the_printer_status_the_app_acts_on(int deviceStatus, int error, int battery, StatusType expected, ReturnableErrorType returnable, BatteryLevelType level)
        {
            var status = new StatusProbe().Apply(Block(deviceStatus, error, battery));
            Assert.Equal((expected, returnable, level), (status.Status, status.ReturnableError, status.BatteryLevel));
        }

        [Fact]
        public void Picture_is_checked_against_the_printers_width_and_height_limits()
        {
            // The limits are set to 1200 × 1000. 1200 × 800 sits exactly on the width limit and
            // passes; 1201 wide or 1001 high is one pixel over. The 16-byte stream shows that the
            // picture's content plays no part in this check.
            var limits = Connectless();
            BitConverter.GetBytes((short)1200).CopyTo(limits, 136); // max width
            BitConverter.GetBytes((short)1000).CopyTo(limits, 138); // max height
            var connectless = new CPNPConnectless(limits);
            Assert.True(new CPNPTrans().OpenImageQX(new MemoryStream(new byte[16]), 1200, 800, connectless, null));
            Assert.False(new CPNPTrans().OpenImageQX(new MemoryStream(new byte[16]), 1201, 800, connectless, null));
            Assert.False(new CPNPTrans().OpenImageQX(new MemoryStream(new byte[16]), 800, 1001, connectless, null));
        }

        [Fact]
        public void Large_print_data_goes_in_the_chunks_the_printer_asks_for()
        {
            // A fixed seed makes the random data, and so any mismatch, repeat on every run.
            var image = new byte[600000];
            new Random(1).NextBytes(image);
            // TcpInput has to be set before the session opens, since Tcp.Open wraps it. The
            // printer's first status asks for 300000 bytes at offset 0, with retry 1.
            FakeSockets.TcpInput = Block(0xFF03, 0, request: 0x20000, retry: 1, offset: 0, size: 300000);
            using (FakeSockets.Install(null))
            {
                var trans = new CPNPTrans();
                Assert.Equal(0, trans.OpenSocket("127.0.0.1", false));
                Assert.True(trans.OpenImageQX(new MemoryStream(image), 1200, 800, new CPNPConnectless(Connectless()), null));
                // GetStatus sends the status poll checked below and reads the queued block; the
                // second request is passed in directly for offset 300000.
                Assert.True(trans.SendTransferQX(trans.GetStatus()));
                Assert.True(trans.SendTransferQX(new CPNPConnected(Block(0xFF03, 0, request: 0x20000, retry: 2, offset: 300000, size: 300000), 64)));
                // larger than one chunk can carry (0x80044 - 0x68 bytes)
                Assert.False(trans.SendTransferQX(new CPNPConnected(Block(0xFF03, 0, request: 0x20000, retry: 3, offset: 0, size: 524253), 64)));

                // Since the length check after the loop finds exactly two chunks, the oversized
                // request (524253, one byte more than 0x80044 - 0x68 = 524252) wrote nothing.
                var sent = FakeSockets.TcpOutput.ToArray();
                Assert.Equal(new byte[] { 0xFF, 0xFF, 0xFF, 0xFF, 0x08, 0, 0, 0 }, sent.Take(8)); // status poll
                var received = new MemoryStream();
                // Each chunk is a 0x68-byte (104-byte) header followed by its data. The first
                // chunk starts after the 8-byte poll, and the second at 8 + 104 + 300000 = 300112.
                int at = 8;
                for (int chunk = 0; chunk < 2; chunk++)
                {
                    // Each header starts with two ushorts, 0 and 1. At +4 comes the chunk length
                    // including the header, at 0x14 to 0x1C the total size, width and height, and
                    // at 0x60 and 0x64 the chunk's offset and length.
                    Assert.Equal((0, 1), (BitConverter.ToUInt16(sent, at), BitConverter.ToUInt16(sent, at + 2)));
                    Assert.Equal(0x68 + 300000, BitConverter.ToInt32(sent, at + 4));
                    Assert.Equal((600000, 1200, 800), (BitConverter.ToInt32(sent, at + 0x14), BitConverter.ToInt32(sent, at + 0x18), BitConverter.ToInt32(sent, at + 0x1C)));
                    Assert.Equal((chunk * 300000, 300000), (BitConverter.ToInt32(sent, at + 0x60), BitConverter.ToInt32(sent, at + 0x64)));
                    received.Write(sent, at + 0x68, 300000);
                    at += 0x68 + 300000;
                }
                Assert.Equal(sent.Length, at);
                // The chunks put back together in order must give the original image byte for
                // byte.
                Assert.Equal(image, received.ToArray());
            }
        }
    }
}
