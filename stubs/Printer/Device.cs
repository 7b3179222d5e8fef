// Stand-in for the photo printer (a device): what the printer is and knows (model, id, MAC address, passphrase,
// battery, firmware version, error), its log, and its connectionless side on UDP 8609 (NIC info, device id,
// connectionless status) as the app's Search / Update / CPNPUDP / CPNPConnectless read them.
//
// UDP header (16 bytes), as CPNPDefines builds the requests and checks the replies (CPNPUDP, Search, Update read
// the packet id at 8-9 and the payload length at 12-15, big-endian; the payload starts at 16):
//   request  'C' 'P' 'N' 'P' 0x01 <cmd> 00 00 <id hi> <id lo> 00 00 <length BE>
//   reply    'C' 'P' 'N' 'P' 0x81 <cmd> 00 00 <id hi> <id lo> 00 00 <payload length BE> <payload>
//   cmd 'M' NIC info (memory printer, QX10), 'N' NIC info (CP series), 'R' device id, 'r' connectionless status.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;

namespace Printer
{
    internal class Device
    {
        public const int UdpPort = 8609;
        public const int HttpPort = 52280;

        private const byte UdpRequest = 0x01;
        private const byte UdpReply = 0x81;
        private const int ConnectlessSize = 512;

        // Error codes the app knows (QX10BaseSendOperation, QX10Print, Firmup).
        public static readonly Dictionary<string, long> Errors = new Dictionary<string, long>
        {
            // returnable (ErrorType 0x10000): shown during printing, cleared by ResumePrint
            { "paper", 0x10101 },
            { "paper-abnormal", 0x10107 },
            { "feed", 0x1010B },
            { "cover", 0x10109 },
            { "ink", 0x10201 },
            { "no-cassette", 0x10202 },
            { "unknown-cassette", 0x10205 },
            // not returnable (ErrorType 0xFF0000) and low battery (0x40000): connectionless status 0xF1
            { "jam", 0xFF0104 },
            { "ink-abnormal", 0xFF0206 },
            { "other", 0xFFFF00 },
            { "low-battery", 0x4FF03 },
            // reported after a firmware transfer
            { "firmfile", 0xFFFF06 },
            // connectionless status 0x02
            { "busy", 0 },
        };

        public readonly object Lock = new object();

        public bool IsQX;
        public string Id;
        public string Password;
        public byte[] Mac;
        public string ReportedAddress;
        public int Battery;
        public byte[] ExtVersion;
        public byte[] IntVersion = { 1, 0, 0, 0 };
        public string ErrorName;
        public long Error;
        public int Sessions;
        public string OutDir;

        // counted for the printer's usage history (HTTP 52280)
        public int PrintedTotal;
        public readonly Dictionary<string, int> PrintedBySize = new Dictionary<string, int>();

        private int _pageNo;
        private int _firmwareNo;

        public string Model => IsQX ? "QX10" : "CP1500";

        public bool IsBusy => ErrorName == "busy";

        public bool IsReturnableError => (Error & 0xFFFF0000) == 0x10000;

        public bool IsFatalError => ((Error & 0xFFFF0000) == 0xFF0000 && ErrorName != "firmfile") || (Error & 0xFFFF0000) == 0x40000;

        /// <summary>QX10 levels 0-3, CP levels 0-4 (Update.GetBatteryLevelQX10 / CP2ndG).</summary>
        public int BatteryLevel => IsQX ? Math.Min(3, Battery * 4 / 100) : Math.Min(4, Battery * 5 / 100);

        /// <summary>QX10: 2 = VBUS, else battery. CP: 1 = battery, else adapter.</summary>
        public int PowerInfo => IsQX ? 0 : 1;

        public static string Version(byte[] ext) => string.Join(".", Array.ConvertAll(ext, b => ((char)b).ToString()));

        public static string IntVersionText(byte[] i) => BitConverter.ToUInt16(i, 0) + "." + BitConverter.ToUInt16(i, 2);

        public void SetError(string name)
        {
            ErrorName = name;
            Error = name == null ? 0 : Errors[name];
        }

        public int NextPageNo() => ++_pageNo;

        public int NextFirmwareNo() => ++_firmwareNo;

        public void Log(string line)
        {
            string text = DateTime.Now.ToString("HH:mm:ss.fff") + " " + line;
            lock (this)
            {
                Console.WriteLine(text);
                File.AppendAllText(Path.Combine(OutDir, "log.txt"), text + "\n");
            }
        }

        /// <summary>The reply to one UDP request, or null when the printer does not answer it.</summary>
        public byte[] AnswerUdp(byte[] req, out string what)
        {
            what = "not a request of this printer: no answer";
            if (req.Length < 16 || req[0] != 'C' || req[1] != 'P' || req[2] != 'N' || req[3] != 'P' || req[4] != UdpRequest)
            {
                return null;
            }

            byte[] payload;
            switch ((char)req[5])
            {
                case 'M':
                case 'N':
                    // each model answers its own search packet (Search/Update send 'M' for QX10, 'N' for CP)
                    if ((req[5] == 'M') != IsQX)
                    {
                        what = "NIC info for the other model: no answer";
                        return null;
                    }
                    payload = new byte[16];
                    Array.Copy(Mac, 0, payload, 6, 6);
                    Array.Copy(IPAddress.Parse(ReportedAddress).GetAddressBytes(), 0, payload, 12, 4);
                    what = $"NIC info: MAC {BitConverter.ToString(Mac).Replace('-', ':')}, address {ReportedAddress}";
                    break;
                case 'R':
                    // two bytes the app skips, then the ASCII device id
                    string deviceId = $"MFG:Selnevel;MDL:{Model};CMD:CPNP;SN:{Id};";
                    payload = new byte[2 + deviceId.Length];
                    payload[0] = (byte)(payload.Length >> 8);
                    payload[1] = (byte)payload.Length;
                    Encoding.ASCII.GetBytes(deviceId, 0, deviceId.Length, payload, 2);
                    what = "device id: " + deviceId;
                    break;
                case 'r':
                    payload = Connectless();
                    what = $"connectionless status: status 0x{payload[0]:X2}, battery level {BatteryLevel}, error 0x{Session.Get(payload, 68, 4):X}, " +
                           $"firmware {Version(ExtVersion)} ({IntVersionText(IntVersion)})";
                    break;
                default:
                    return null;
            }

            var reply = new byte[16 + payload.Length];
            Array.Copy(req, 0, reply, 0, 4);
            reply[4] = UdpReply;
            reply[5] = req[5];
            reply[8] = req[8];
            reply[9] = req[9];
            reply[12] = (byte)(payload.Length >> 24);
            reply[13] = (byte)(payload.Length >> 16);
            reply[14] = (byte)(payload.Length >> 8);
            reply[15] = (byte)payload.Length;
            Array.Copy(payload, 0, reply, 16, payload.Length);
            return reply;
        }

        /// <summary>CPNPConnectless layout: 512 bytes, multi-byte fields little-endian.</summary>
        private byte[] Connectless()
        {
            var p = new byte[ConnectlessSize];
            // 0x01 idle, 0x02 busy, 0xF1 error
            p[0] = IsFatalError ? (byte)0xF1 : (IsBusy || Sessions > 0) ? (byte)0x02 : (byte)0x01;
            p[66] = (byte)PowerInfo;
            p[67] = (byte)BatteryLevel;
            Session.Put(p, 68, 4, IsFatalError ? Error : 0);
            Array.Copy(ExtVersion, 0, p, 80, 4);
            Array.Copy(IntVersion, 0, p, 84, 4);
            // JPEG size limits: min width/height, max width/height
            Session.Put(p, 132, 2, 1);
            Session.Put(p, 134, 2, 1);
            Session.Put(p, 136, 2, 0xFFFF);
            Session.Put(p, 138, 2, 0xFFFF);
            // available print data types: bit 0 = JPEG
            Session.Put(p, 144, 4, 1);
            return p;
        }

        /// <summary>The usage history the app's PrinterLogger reads (a JSON object, keys of PrinterElementNamesV300).</summary>
        public Dictionary<string, object> History()
        {
            var h = new Dictionary<string, object>
            {
                { "model", Model },
                { "fw-ver_ext", Version(ExtVersion) },
                { "fw-ver_int", IntVersionText(IntVersion) },
                { "prt-cnt_total", PrintedTotal },
                { "prt-cnt_src_fenledex", PrintedTotal },
            };
            foreach (var size in new[] { "post", "L", "card" })
            {
                h["prt-cnt_size_" + size] = PrintedBySize.TryGetValue(size, out int n) ? n : 0;
            }
            return h;
        }
    }
}
