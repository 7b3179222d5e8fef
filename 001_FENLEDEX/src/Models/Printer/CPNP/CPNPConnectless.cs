/*
 * Decodes a fixed-layout printer connectionless response buffer into read-only properties, reading
 * each field at a constant byte offset declared at the end of the class. All decoding happens once
 * in the constructor. ToString renders the status name, error text, JPEG size limits, data-type
 * mask and battery level. IsAvailableJpeg tests one bit of the data-type mask.
 */
using FENLEDEX.Library.Log;

namespace FENLEDEX.Models.Printer.PrinterProtocol.CPNP
{
    /// <summary>
    /// CPNP Connectionless response packet
    /// </summary>
    public class CPNPConnectless
    {
        public int PrinterStatus { get; }  //!< StatusAddress

        public long Error { get; }  //!< ErrorAddress

        public int MinW { get; }  //!< MinJpegImageWidthAddress

        public int MinH { get; }  //!< MinJpegImageHeightAddress

        public int MaxW { get; }  //!< MaxJpegImageWidthAddress

        public int MaxH { get; }  //!< MaxJpegImageHeightAddress

        public int PowerInfo { get; }

        public int BatteryLevel { get; }

        public byte[] ExtFirmVersion { get; }  //!< ExtFirmVersionAddress

        public byte[] IntFirmVersion { get; }  //!< IntFirmVersionAddress

        public long Available { get; }  //!< AvailablePrintDataTypeAddress
 
        /// <summary>
        /// Constructor is CPNP Connectionless respons
        /// </summary>
        public CPNPConnectless(byte[] buf)
        {
            // The status is the single byte at offset 0, compared in ToString against the Pstat
            // constants.
            PrinterStatus = Util.ByteToU(buf[PrinterStatusAddress]);
            // The error code is the four bytes at offsets 68 to 71, held in a long.
            Error = Util.BytesToUl(buf, ErrorAddress, 4);

            MinW = Util.BytesToU(buf, MinJpegImageWidthAddress, 2);
            MinH = Util.BytesToU(buf, MinJpegImageHeightAddress, 2);

            MaxW = Util.BytesToU(buf, MaxJpegImageWidthAddress, 2);
            MaxH = Util.BytesToU(buf, MaxJpegImageHeightAddress, 2);

            // This is the furthest read, covering offsets 144 to 147, so buf must be at least 148
            // bytes long.
            Available = Util.BytesToUl(buf, AvailablePrintDataTypeAddress, 4);

            PowerInfo = Util.ByteToU(buf[PowerInfoAddress]);
            BatteryLevel = Util.ByteToU(buf[BatteryLevelAddress]);

            // The firmware versions go into fresh arrays, so these properties do not share storage
            // with buf.
            byte[] e = new byte[4];
            byte[] i = new byte[4];

            System.Array.Copy(buf, ExtFirmVersionAddress, e, 0, 4);
            System.Array.Copy(buf, IntFirmVersionAddress, i, 0, 4);

            ExtFirmVersion = e;
            IntFirmVersion = i;
        }

        /// <summary>
        /// Show CPNP Connectionless response
        /// </summary>
        public override string ToString()
        {
            var ret = "\nPrinter Status : ";
            // Any value other than idle, busy or none, including PstatError, prints as Unknown....
            switch (PrinterStatus)
            {
                case PstatIdle:
                    ret += "PSTAT_IDLE";
                    break;
                case PstatBusy:
                    ret += "PSTAT_BUSY";
                    break;
                case PstatNone:
                    ret += "PSTAT_NONE";
                    break;
                default:
                    ret += "Unknown...";
                    break;
            }
            ret += "\n";

            ret += "Error : " + CPNPDefines.ErrorToString(Error);
            ret += "\n";

            // PowerInfo and the firmware version arrays are not part of this text.
            ret +=
                "Min (w,h) : " + MinW + "," + MinH + "\n" +
                "Max (w,h) : " + MaxW + "," + MaxH + "\n" +
                "AvailablePrintDataType : " + Available + "\n" +
                "BatteryLevel : " + BatteryLevel + "\n";

            return ret;
        }

        /// <summary>
        /// Check whether JPEG is available
        /// </summary>
        public bool IsAvailableJpeg()
        {
            DebugLog.Info(this, "Is available JPEG " + AvlJpegEasyPrint.ToString());

            // Masks bit 0 of the mask. For example, Available 0x5 gives 0x5 & 0x1 = 1, which is
            // true, while 0x4 gives 0, which is false.
            return (Available & AvlJpegEasyPrint) == AvlJpegEasyPrint;
        }

        /// <summary>
        /// The constructor does not check buf against this length.
        /// </summary>
        public const int Size = 512;

        private const int PrinterStatusAddress = 0;

        //!< PrinterStatus Idle
        public const int PstatIdle = 0x01;
        //!< PrinterStatus Busy
        public const int PstatBusy = 0x02;
        //!< PrinterStatus Error
        public const int PstatError = 0xF1;
        public const int PstatNone = 0xFF;

        private const int ErrorAddress = 68;

        private const int MinJpegImageWidthAddress = 132;

        private const int MinJpegImageHeightAddress = 134;

        private const int MaxJpegImageWidthAddress = 136;

        private const int MaxJpegImageHeightAddress = 138;

        private const int AvailablePrintDataTypeAddress = 144;
        private const int AvlJpegEasyPrint = 0x00000001;

        /// <summary>
        /// Power info and battery level are single bytes at 66 and 67, just before the four-byte
        /// error field at 68.
        /// </summary>
        public const int PowerInfoAddress = 66;
        public const int BatteryLevelAddress = 67;

        /// <summary>
        /// The two versions are adjacent four-byte blocks, at offsets 80 to 83 and 84 to 87.
        /// </summary>
        public const int ExtFirmVersionAddress = 80;
        public const int IntFirmVersionAddress = 84;
    }
}
