/*
 * Parses one 64-byte status reply into read-only fields. The constructor checks the length and a
 * two-byte mode word, then reads each field little-endian at its fixed offset through
 * Util.BytesToU and Util.BytesToUl. A reply that is too short, or that carries a non-zero mode,
 * leaves IsReceived false and the fields at neutral defaults, so callers check IsReceived before
 * trusting the rest. The two Is...Request methods classify DataRequest after masking off its low
 * byte, which carries a page index, while ToString names only exact request codes.
 */
using FENLEDEX.Library.Log;

namespace FENLEDEX.Models.Printer.PrinterProtocol.CPNP
{
    /// <summary>
    /// アクセサリ装置でPRINT状態の時に最寄りのEPDS機器へのレスポンスとして送出するBINARSプロトコル
    /// </summary>
    public class CPNPConnected
    {
        /// <summary>
        /// Minimum byte count the constructor accepts; any bytes past the first 64 are ignored.
        /// </summary>
        public const int Size = 64;

        /// <summary>
        /// The little-endian 16-bit word at offset 0 must equal this value for the reply to be
        /// parsed.
        /// </summary>
        private const int HeadStatusMode = 0;

        public long Error { get; }
        public long ErrorType { get; }
        public long DataRequest { get; }
        public long DeviceStatus { get; }
        public int BatteryLevel { get; }
        public long DataRequestRetry { get; }
        public long ExtraDataRequest { get; }
        public long ExtraDataRequest2 { get; }
        /// <summary>CP: pages of the spool job printed so far</summary>
        public int PrintedNum { get; }
        /// <summary>CP: pages of the spool job received so far</summary>
        public int SpooledNum { get; }

        /// <summary>
        /// True only when the buffer passed both the length check and the mode check; every other
        /// property is meaningful only then.
        /// </summary>
        public bool IsReceived { get; }

        /// <summary>
        /// The offsets below are byte positions in the reply, and Error and DataRequest each span
        /// four bytes.
        /// </summary>
        public const int ErrorAddress = 0xc;
        public const int DataRequestAddress = 0x10;

        /// <summary>
        /// These request codes are compared against DataRequest. The page-based requests carry a
        /// page index in the low byte, so they are matched with a mask rather than by plain
        /// equality.
        /// </summary>
        public const long RequestNon = (long)0x00000000; // Non　データ要求なし
        public const long RequestStartPrint = (long)0x00010000; // StartPrint　プリントサービスの開始要求
        public const long RequestRequestJpg = (long)0x00020000; // RequestJpg　ミラー画像データの送出要求
        public const long RequestOcData = (long)0x0002FFFF; // RequestOcData　障 害データの送出要求
        public const long RequestEndPrint = (long)0x00030000; // EndPrint　プリントサービスの終了要求
        public const long RequestExecuteChangeSetting = (long)0x01030000; // ExecuteChangeSetting
        public const long RequestFirmData = (long)0x02020000;
        public const long RequestExecuteFirmup = (long)0x02030000; // ExecuteFirmup　Canon内部ファームの更新要求

        /// <summary>
        /// DeviceStatus is read as two bytes from 0x8 and BatteryLevel as the single byte at 0xb,
        /// so byte 0xa is never read.
        /// </summary>
        public const int StatusAddress = 0x8;
        public const int BatteryLevelAddress = 0xb;
        // Step.6:EPnP追加要求データ
        public const int DataRequestRetryAddress = 0x14;
        public const int ExtraDataRequestAddress = 0x18;
        public const int ExtraDataRequest2Address = 0x1C;
        // CP spool job
        public const int PrintedNumAddress = 0x20;
        /// <summary>
        /// Both counters are read as four bytes each with BytesToU.
        /// </summary>
        public const int SpooledNumAddress = 0x24;

        public CPNPConnected(byte[] buf, int len)
        {
            // For example, a 40-byte read logs the short length and falls through to the defaults
            // below.
            if (len >= Size)
            {
                if ((Util.BytesToU(buf, 0, 2) == HeadStatusMode))
                {
                    DeviceStatus = Util.BytesToUl(buf, StatusAddress, 2);
                    BatteryLevel = Util.BytesToU(buf, BatteryLevelAddress, 1);
                    Error = Util.BytesToUl(buf, ErrorAddress, 4);
                    // Keeps only the upper 16 bits: an Error of 0x00A10003 gives an ErrorType of
                    // 0x00A10000.
                    ErrorType = Error & 0xFFFF0000L;
                    DataRequest = Util.BytesToUl(buf, DataRequestAddress, 4);

                    // Step.6:EPnP追加要求データ
                    DataRequestRetry = Util.BytesToUl(buf, DataRequestRetryAddress, 4);
                    ExtraDataRequest = Util.BytesToUl(buf, ExtraDataRequestAddress, 4);
                    ExtraDataRequest2 = Util.BytesToUl(buf, ExtraDataRequest2Address, 4);
                    PrintedNum = Util.BytesToU(buf, PrintedNumAddress, 4);
                    SpooledNum = Util.BytesToU(buf, SpooledNumAddress, 4);

                    // The early return skips the default assignments below.
                    IsReceived = true;
                    return;
                }
                else
                {
                    DebugLog.Info(this, "Unknown status mode...");
                }
            }
            else
            {
                DebugLog.Info(this, "Short status buffer : " + len);
            }

            // Fallback values: BatteryLevel is set to 255 rather than 0, and DataRequest becomes
            // RequestNon. ErrorType, PrintedNum and SpooledNum keep their zero default.
            DeviceStatus = 0;
            Error = 0;
            BatteryLevel = 255;
            DataRequest = RequestNon;
            // Step.6:EPnP追加要求データ
            DataRequestRetry = 0;
            ExtraDataRequest = 0;
            ExtraDataRequest2 = 0;
            IsReceived = false;
        }

        /// <summary>
        /// CP: print data request of one page of the spool job (0x000200pp, pp = page index).
        /// </summary>
        public bool IsPrintDataRequest()
        {
            // Clears the page byte before comparing. 0x00020003 masks to 0x00020000 and matches
            // RequestRequestJpg, while an overcoat code 0x0002FF03 masks to 0x0002FF00 and does
            // not match.
            return (DataRequest & 0xFFFFFF00L) == RequestRequestJpg;
        }

        /// <summary>
        /// CP: overcoat data request of one page of the spool job (0x0002FFpp, pp = page index).
        /// </summary>
        public bool IsOCDataRequest()
        {
            // Both sides are compared with the page byte cleared, so 0x0002FF05 and RequestOcData
            // itself (0x0002FFFF) both reduce to 0x0002FF00 and match.
            return (DataRequest & 0xFFFFFF00L) == (RequestOcData & 0xFFFFFF00L);
        }

        public override string ToString()
        {
            string message = "\n";
            message += "error : " + CPNPDefines.ErrorToString(Error);
            message += "\n";

            message += "Data Request : ";
            // Only exact codes are named here: a page request such as 0x00020003 is printed as
            // Unknown(131075), even though IsPrintDataRequest accepts it.
            switch (DataRequest)
            {
                case RequestNon:
                    message += "REQUEST_NON";
                    break;
                case RequestStartPrint:
                    message += "REQUEST_STARTPRINT";
                    break;
                case RequestRequestJpg:
                    message += "REQUEST_REQUEST_JPEG";
                    break;
                case RequestEndPrint:
                    message += "REQUEST_ENDPRINT";
                    break;
                case RequestExecuteChangeSetting:
                    message += "REQUEST_EXECUTE_CHANGE_SETTING";
                    break;
                case RequestOcData:
                    message += "REQUEST_OC_DATA";
                    break;
                case RequestFirmData:
                    message += "REQUEST_FIRM_DATA";
                    break;
                case RequestExecuteFirmup:
                    message += "REQUEST_EXECUTE_FIRMUP";
                    break;
                default:
                    message += string.Format("Unknown({0})", DataRequest);
                    break;
            }
            message += "\n";

            message += "BatteryLevel : " + CPNPDefines.BatteryLevelToString(BatteryLevel);
            message += "\n";

            message += "Device Status : " + CPNPDefines.DeviceStatusToString(DeviceStatus);
            message += "\n";
            // The three extra request fields are labelled retry, offset and len in the log text.
            message += "retry : " + DataRequestRetry
                + ", offset : " + ExtraDataRequest
                + " ,len : " + ExtraDataRequest2;
            return message;
        }
    }
}
