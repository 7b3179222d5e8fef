namespace FENLEDEX.Library.PrintCapabilities
{
    /// <summary>
    /// 用紙タイプ
    /// </summary>
    /// <remarks>
    /// Names are stored and parsed as text (paper and layout files, print settings). A member with
    /// a number is a name of its own; a member set to another member (A = B) is another spelling
    /// that callers use for B. ToString() picks among the names of one number by searching a sorted
    /// table, so which name it returns depends on the order of all members: the order below is
    /// chosen so that it returns the numbered name. Adding or moving members can change that, so
    /// check ToString() of every numbered member after a change.
    /// </remarks>
    public enum PaperType
    {
        Unknown = None,
        Post = P,
        L_Paper = L,
        Card = C,
        S = 4,
        H = 5,
        LH = 6,
        SL = 7,
        Kg = KG,
        /// <summary>
        /// Square paper with the tab at the bottom.
        /// </summary>
        SB = 9,
        P_Landscape = 10,
        L_Landscape = 11,
        L_Padding = 12,
        L_Padding_Landscape = 13,
        TopTabPaper = 14,
        LeftTabPaper = 15,
        RightTabPaper = 16,
        PostLargePrintableArea = 17,
        LLargePrintableArea = 18,
        TwoL = 19,
        HAGAKI_WITH_LEFT_BINDING = 20,
        HAGAKI_WITH_TOP_BINDING = 21,
        HAGAKI_WITH_BUTTOM_BINDING = 22,
        HAGAKI_ROTATED = 23,
        HAGAKI_ORIENTATION_BOTTOM = 24,
        HAGAKI_ORIENTATION_TOP = 25,
        HAGAKI_ORIENTATION_RIGHT = 26,
        HAGAKI_ORIENTATION_LEFT = 27,
        KG_Borderless_P = 28,
        KG_Borderless_L = 29,
        Letter20_Borderless_P = 30,
        Letter20_Borderless_L = 31,
        S_Borderless_C = 32,
        /// <summary>
        /// FrameList offers built-in frames for Paper100_2L through Paper500_7L, compared by number.
        /// </summary>
        Paper100_2L = 55,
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

        None = 0,
        /// <summary>
        /// ポストカード
        /// </summary>
        P = 1,
        Postcard = P,
        PostCardPaper = P,
        PaperSizePostcard = P,
        HAGAKI = P,
        L = 2,
        /// <summary>
        /// カード
        /// </summary>
        C = 3,
        KG = 8,
        BottomTabPaper = SB,
        Paper500_7L = 56,
    }
}
