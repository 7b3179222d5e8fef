namespace FENLEDEX.Library.Constants
{
    public static class PrinterTypeConstans
    {
        /// <summary>
        /// プリンタータイプ
        /// </summary>
        /// <remarks>
        /// QX10 is the QX family, CP the older CP family (CP900) and CP1500 the CP second
        /// generation (CP2ndG). The numbers of CP900 (2) and CP1500 (3) are fixed, as callers cast
        /// them. Names are stored and parsed as text. A member with a number is a name of its own;
        /// a member set to another member (A = B) is another spelling that callers use for B.
        /// ToString() picks among the names of one number by searching a sorted table, so which
        /// name it returns depends on the order of all members: they are listed by number, and
        /// within one number the numbered name stands where that search lands first. Adding or
        /// moving members can change that, so check ToString() of every numbered member after a
        /// change. The Wi-Fi printers (LegacyLine, NewWifi; OHPPrinter, InkjetCameraPrinter in the
        /// print history, WPC20SSeries and WPC10Series in the password dialog) are CP1500 and QX10;
        /// CPIS and CPPrinter print through the companion app.
        /// </remarks>
        public enum PrinterType
        {
            None = Unknown,
            Unknown = 0,
            NONE = Unknown,
            Qx10 = QX10,
            NewWifi = QX10,
            InkjetCameraPrinter = QX10,
            QX = QX10,
            PrinterType_QX10 = QX10,
            MemoryPrinter = QX10,
            Zoemini2 = QX10,
            QX10 = 1,
            ELVAVEL_QX = QX10,
            WPC10Series = QX10,
            CPPrinter = CP,
            CPIS = CP,
            CP = 2,
            CP900 = CP,
            Cp = CP,
            SeriesCP = CP,
            SelphyCP1500 = CP1500,
            LegacyLine = CP1500,
            CP1500 = 3,
            OHPPrinter = CP1500,
            CP2ndG = CP1500,
            CP2 = CP1500,
            CP2ndGeneration = CP1500,
            PrinterType_CP2ndG = CP1500,
            ELVAVEL_CP_2ND_G = CP1500,
            SELPHY = CP1500,
            SelphyCP1500ForOceania = CP1500,
            WPC20SSeries = CP1500,
            PixiB = 4,
            SELPHY_CP1300 = 5,
            CP1300 = SELPHY_CP1300,
            CP1200 = 6,
            RX1 = 10,
            XS1 = 11,
            XS2 = 12,
            PP20 = 13,
            Common = 16,
            Other = 17,
            CpAndQx10 = 18,
            F = 19,
            Debug = 20,
        }
    }
}
