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
        /// name it returns depends on the order of all members: the order below is chosen so that
        /// it returns the numbered name. Adding or moving members can change that, so check
        /// ToString() of every numbered member after a change.
        /// </remarks>
        public enum PrinterType
        {
            None = Unknown,
            Qx10 = QX10,
            CPPrinter = CP,
            SelphyCP1500 = CP1500,
            PixiB = 4,
            SELPHY_CP1300 = 5,
            CP1200 = 6,
            CPIS = 7,
            LegacyLine = 8,
            NewWifi = 9,
            RX1 = 10,
            XS1 = 11,
            XS2 = 12,
            PP20 = 13,
            InkjetCameraPrinter = 14,
            OHPPrinter = 15,
            Common = 16,
            Other = 17,
            CpAndQx10 = 18,
            F = 19,
            Debug = 20,
            WPC10Series = 21,
            WPC20SSeries = 22,

            Unknown = 0,
            NONE = Unknown,
            QX = QX10,
            QX10 = 1,
            PrinterType_QX10 = QX10,
            MemoryPrinter = QX10,
            Zoemini2 = QX10,
            ELVAVEL_QX = QX10,
            CP900 = CP,
            Cp = CP,
            CP = 2,
            SeriesCP = CP,
            CP2ndG = CP1500,
            CP2 = CP1500,
            CP2ndGeneration = CP1500,
            PrinterType_CP2ndG = CP1500,
            ELVAVEL_CP_2ND_G = CP1500,
            SELPHY = CP1500,
            CP1500 = 3,
            SelphyCP1500ForOceania = CP1500,
            CP1300 = SELPHY_CP1300,
        }
    }
}
