namespace FENLEDEX.Library.PrintCapabilities
{
    /// <summary>
    /// レイアウトタイプ
    /// </summary>
    /// <remarks>
    /// Names are stored and parsed as text (layout files, print settings), and the text before the
    /// first '_' names the LayoutCategory. A member with a number is a name of its own; a member
    /// set to another member (A = B) is another spelling that callers use for B. ToString() picks
    /// among the names of one number by searching a sorted table, so which name it returns depends
    /// on the order of all members: the order below is chosen so that it returns the numbered name.
    /// Adding or moving members can change that, so check ToString() of every numbered member after
    /// a change.
    /// </remarks>
    public enum LayoutType
    {
        LayoutTypeUnknown = None,
        Single = 1,
        Nup_2 = 2,
        LayoutType4up = Nup_4,
        Nup_8 = 4,
        Bookmark = 5,
        Bookmark_Bottom = 6,
        LayoutType7UpIndex_4_16_INDEX_PHOTO = Shuffle_8,
        LayoutType9UpIndex_4_16_INDEX_PHOTO = Shuffle_20,
        Combination_4x3 = 9,
        LayoutType4x5ID = IdPhoto_2x2i,
        IdPhoto_40x50 = 11,
        LayoutType7U3557 = IdPhoto_35x45,
        IdPhoto_30x40 = 13,
        IdPhoto_25x35 = 14,
        IdPhoto025x030 = IdPhoto_25x30,
        LayoutType_4x7_2 = Seal_Square,
        Seal_Mini = 17,
        LayoutTypeStampSquare = Square_Single,
        LayoutTypeStampSquare1x2 = Square_1x2,
        Square_2x1 = 20,
        LayoutType1x2_T0 = Square_T0,
        Square_T90 = 22,
        LayoutType1x2_T180 = Square_T180,
        Square_T270 = 24,
        LayoutType1x3 = Square_1x3,
        LayoutType3x1 = Square_3x1,
        LayoutType2x2 = Square_2x2,
        LayoutType2x3 = Square_2x3,
        LayoutType3x2 = Square_3x2,
        Frame = 30,
        StampSheet = 31,
        MiniPhotoQR = 32,
        FullPhoto = 33,
        Full = 34,
        FullWithMargin = 35,
        CommodityPetitSeal = 36,
        CommoditySquare = 37,
        NormalBase = 38,
        PosterBase = 39,
        TopLeftBase = 40,
        TopCenterBase = 41,
        TopRightBase = 42,
        LeftCenterBase = 43,
        CenterBase = 44,
        RightCenterBase = 45,
        BottomLeftBase = 46,
        BottomCenterBase = 47,
        BottomRightBase = 48,
        OverlayAll = 49,
        Shuffle1 = 50,
        Shuffle2 = 51,
        /// <summary>
        /// Combination of square images.
        /// </summary>
        LayoutType4_4 = 52,

        None = 0,
        LayoutType9_13 = Single,
        LayoutType2up = Nup_2,
        Nup_4 = 3,
        LayoutType8up = Nup_8,
        LayoutType5UpIndex_9_13_SAL = Bookmark,
        LayoutType6x7Index = Bookmark_Bottom,
        Shuffle_8 = 7,
        Shuffle_20 = 8,
        LayoutType4_3 = Combination_4x3,
        IdPhoto_2x2i = 10,
        IdPhoto002x002 = IdPhoto_2x2i,
        LayoutType_4x5_1ID = IdPhoto_40x50,
        IdPhoto040x050 = IdPhoto_40x50,
        IdPhoto_35x45 = 12,
        IdPhoto035x045 = IdPhoto_35x45,
        LayoutType7U3040 = IdPhoto_30x40,
        IdPhoto030x040 = IdPhoto_30x40,
        LayoutType8U2535 = IdPhoto_25x35,
        IdPhoto025x035 = IdPhoto_25x35,
        LayoutType10U2530 = IdPhoto_25x30,
        IdPhoto_25x30 = 15,
        Seal_Square = 16,
        LayoutTypeMiniLabel = Seal_Mini,
        Square_Single = 18,
        Square_1x2 = 19,
        LayoutTypeStampSquare2x1 = Square_2x1,
        Square_T0 = 21,
        LayoutType1x2_T90 = Square_T90,
        Square_T180 = 23,
        LayoutType1x2_T270 = Square_T270,
        Square_1x3 = 25,
        Square_3x1 = 26,
        Square_2x2 = 27,
        Square_2x3 = 28,
        Square_3x2 = 29,
    }
}
