namespace FENLEDEX.Library.PrintCapabilities
{
    /// <summary>
    /// 印刷属性のキー
    /// </summary>
    /// <remarks>
    /// Names are used as preference keys. A member with a number is a name of its own; a member set
    /// to another member (A = B) is another spelling that callers use for B. ToString() picks among
    /// the names of one number by searching a sorted table, so which name it returns depends on the
    /// order of all members: the order below is chosen so that it returns the numbered name. Adding
    /// or moving members can change that, so check ToString() of every numbered member after a
    /// change.
    /// </remarks>
    public enum AttributeKey
    {
        Undefined = None,
        LayoutCategory = 1,
        Layout = LayoutType,
        PAPER_TYPE = PaperType,
        PaperTypeLandscape = 4,
        BORDERLESS = Borderless,
        BORDER_WIDTH = BorderWidthType,
        LayoutOrientation = 7,
        FittingMethod = 8,
        FillDots = 9,
        BorderColor = 10,
        ImageRectNumber = FrameType,
        ImageFilter = FilterType,
        Overcoat = OvercoatType,
        OvercoatColorType = 14,
        DateType = 15,
        FinishGloss = PrintFinishType,
        PrinterType = 17,
        FaceBrighten = AutoCorrectionOnPrinterSide,
        CornerRadius = 19,
        TabOrientation = 20,
        /// <summary>
        /// Not tied to any print attribute.
        /// </summary>
        Unsupported = 21,

        NULL = None,
        Invalid = None,
        None = 0,
        Unknown = None,
        LayoutCategoryType = LayoutType,
        LayoutType = 2,
        PageLayout = LayoutType,
        PrintLayout = LayoutCategory,
        PaperType = 3,
        PAPER_SIZE = PaperType,
        PaperSize = PaperType,
        PaperTypeLU = PaperType,
        Media = PaperType,
        MediaType = PaperType,
        MediaSource = PaperTypeLandscape,
        Borderless = 5,
        BorderWidthType = 6,
        BorderWidth = BorderWidthType,
        FrameType = 11,
        FilterType = 12,
        OvercoatType = 13,
        OvercoatPrintingType = OvercoatType,
        OvercoatPrintingColor = OvercoatColorType,
        PrintFinish = PrintFinishType,
        FinishingType = PrintFinishType,
        PrintFinishType = 16,
        CurrentPrinterType = PrinterType,
        AutoCorrection = AutoCorrectionOnPrinterSide,
        AutoCorrectionOnPrinterSide = 18,
        BorderlessPrintingCornerType = CornerRadius,
        TabInformation = TabOrientation,
    }
}
