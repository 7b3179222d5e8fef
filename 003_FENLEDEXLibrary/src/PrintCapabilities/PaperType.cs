namespace FENLEDEX.Library.PrintCapabilities
{
    /// <summary>
    /// 用紙タイプ
    /// </summary>
    /// <remarks>
    /// Names are stored and parsed as text (paper and layout files, print settings). A member with
    /// a number is a name of its own; a member set to another member (A = B) is another spelling
    /// that callers use for B. ToString() picks among the names of one number by searching a sorted
    /// table, so which name it returns depends on the order of all members: they are listed by
    /// number, and within one number the numbered name stands where that search lands first (the
    /// spellings Paper100_2L, HAGAKI_ORIENTATION_RIGHT and Paper500_7L stand out of that order so
    /// that it does).
    /// Adding or moving members can change that, so check ToString() of every numbered member
    /// after a change. The QX10 tab papers also go by HAGAKI_ORIENTATION_* (overcoat binaries).
    /// </remarks>
    public enum PaperType
    {
        Unknown = None,
        None = 0,
        Post = P,
        Postcard = P,
        PostCardPaper = P,
        PaperSizePostcard = P,
        HAGAKI = P,
        /// <summary>
        /// ポストカード
        /// </summary>
        P = 1,
        L_Paper = L,
        L = 2,
        Card = C,
        /// <summary>
        /// FrameList offers built-in frames for Paper100_2L through Paper500_7L, compared by number:
        /// the QX10's tab papers (SB to RightTabPaper), which the frame pictures are made for. The
        /// numbers between them are papers no layout of this app uses.
        /// </summary>
        Paper100_2L = SB,
        /// <summary>
        /// カード
        /// </summary>
        C = 3,
        S = 4,
        H = 5,
        HAGAKI_ORIENTATION_RIGHT = RightTabPaper,
        LH = 6,
        SL = 7,
        KG = 8,
        Kg = KG,
        HAGAKI_ORIENTATION_BOTTOM = SB,
        BottomTabPaper = SB,
        /// <summary>
        /// Square paper with the tab at the bottom.
        /// </summary>
        SB = 9,
        P_Landscape = 10,
        L_Landscape = 11,
        L_Padding = 12,
        L_Padding_Landscape = 13,
        HAGAKI_ORIENTATION_TOP = TopTabPaper,
        TopTabPaper = 14,
        HAGAKI_ORIENTATION_LEFT = LeftTabPaper,
        LeftTabPaper = 15,
        RightTabPaper = 16,
        PostLargePrintableArea = 17,
        Paper500_7L = RightTabPaper,
        LLargePrintableArea = 18,
        TwoL = 19,
        HAGAKI_WITH_LEFT_BINDING = 20,
        HAGAKI_WITH_TOP_BINDING = 21,
        HAGAKI_WITH_BUTTOM_BINDING = 22,
        HAGAKI_ROTATED = 23,
        KG_Borderless_P = 28,
        KG_Borderless_L = 29,
        Letter20_Borderless_P = 30,
        Letter20_Borderless_L = 31,
        S_Borderless_C = 32,
        PaperSize2Inch = 33,
        PaperSize3Inch = 34,
        CC1_4 = 35,
        CC2 = 36,
        CC2_2 = 37,
        CC2_3 = 38,
        CC3_3 = 39,
        PC = 40,
        LC = 41,
        ColorPapers = 42,
        StandardSize = 43,
        A4 = 44,
        Wide = 45,
        HalfWide = 46,
        KgWide = 47,
        TypeA = 48,
        TypeB = 49,
        H_80 = 50,
        HerinoriA = 51,
        HerinoriB = 52,
        HerinoriL = 53,
        HerinoriKG = 54,
    }
}
