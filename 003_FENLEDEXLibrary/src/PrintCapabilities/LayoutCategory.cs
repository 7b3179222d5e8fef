namespace FENLEDEX.Library.PrintCapabilities
{
    /// <summary>
    /// レイアウトカテゴリ
    /// </summary>
    /// <remarks>
    /// A LayoutType belongs to the category named by the part of its name before the first '_' (see
    /// AttributesExt.ToLayoutCategory), and names are compared with the text of the paper setting
    /// files. A member with a number is a name of its own; a member set to another member (A = B)
    /// is another spelling that callers use for B. ToString() picks among the names of one number
    /// by searching a sorted table, so which name it returns depends on the order of all members:
    /// the order below is chosen so that it returns the numbered name. Adding or moving members can
    /// change that, so check ToString() of every numbered member after a change.
    /// </remarks>
    public enum LayoutCategory
    {
        Undefined = None,
        Single = 1,
        NUp = Nup,
        LayoutBookmark = Bookmark,
        Shuffling = Shuffle,
        CombinationLayout = Combination,
        CP_ID_PHOTO = IdPhoto,
        LayoutSquareLabel = Seal,
        SquareSingleLayout = SquareSingle,
        QX10_NUP = SquareNup,
        ZeroMargin = 10,
        Album = 11,
        Book = 12,
        Calendar = 13,
        Collage = 14,
        Commodity = 15,
        Document = 16,
        HomeMade = 17,
        Layout1 = 18,
        Layout2 = 19,
        Layout3 = 20,
        Layout4 = 21,
        Layout5 = 22,
        Layout6 = 23,
        Layout7 = 24,
        Layout8 = 25,
        MiniPhoto = 26,
        Motif = 27,
        NormalLayout = 28,
        Photo = 29,
        PhotoPrintStickers = 30,
        Poster = 31,
        RackBook = 32,
        RandomChef = 33,
        SameIdImage = 34,
        IdPhotoRepeat = 35,
        IdPhotoTakeOver = 36,
        Stamp = 37,
        StampOnly = 38,
        CP_PANO_SINGLE = 39,
        WithCaption = 40,

        NONE = None,
        None = 0,
        SingleLayout = Single,
        LayoutFixed = Single,
        Nup = 2,
        NupLayout = Nup,
        LayoutNup = Nup,
        BookmarkLayout = Bookmark,
        Bookmark = 3,
        ShuffleLayout = Shuffle,
        LayoutShuffle = Shuffle,
        Shuffle = 4,
        Combination = 5,
        LayoutCombination = Combination,
        IdPhotoLayout = IdPhoto,
        LayoutID = IdPhoto,
        IdPhoto = 6,
        SealPrintLayout = Seal,
        Seal = 7,
        SquareSingle = 8,
        LayoutFixed_QX10 = SquareSingle,
        QX10_SINGLE = SquareSingle,
        SquareNupLayout = SquareNup,
        LayoutNup_QX10 = SquareNup,
        SquareNup = 9,
    }
}
