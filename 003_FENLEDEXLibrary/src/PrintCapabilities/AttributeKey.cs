namespace FENLEDEX.Library.PrintCapabilities
{
    /// <summary>
    /// 印刷属性のキー
    /// </summary>
    /// <remarks>
    /// The members after Unsupported are other spellings used by callers; each is the same value
    /// as the key it names, so a dictionary entry is found under either spelling.
    /// </remarks>
    public enum AttributeKey
    {
        NULL = None,
        Invalid = None,
        None = 0,
        LayoutCategory = 1,
        LayoutCategoryType = LayoutType,
        Layout = LayoutType,
        LayoutType = 2,
        PAPER_TYPE = PaperType,
        PaperType = 3,
        MediaSource = PaperTypeLandscape,
        PaperTypeLandscape = 4,
        Borderless = 5,
        BorderWidthType = 6,
        LayoutOrientation = 7,
        FittingMethod = 8,
        FillDots = 9,
        BorderColor = 10,
        FrameType = 11,
        ImageFilter = FilterType,
        FilterType = 12,
        Overcoat = OvercoatType,
        OvercoatPrintingType = OvercoatType,
        OvercoatType = 13,
        OvercoatPrintingColor = OvercoatColorType,
        OvercoatColorType = 14,
        DateType = 15,
        PrintFinishType = 16,
        CurrentPrinterType = PrinterType,
        PrinterType = 17,
        AutoCorrection = AutoCorrectionOnPrinterSide,
        AutoCorrectionOnPrinterSide = 18,
        BorderlessPrintingCornerType = CornerRadius,
        CornerRadius = 19,
        TabInformation = TabOrientation,
        TabOrientation = 20,
        /// <summary>
        /// Not tied to any print attribute.
        /// </summary>
        Unsupported = 21,

        Undefined = None,
        Unknown = None,
        PageLayout = LayoutType,
        PrintLayout = LayoutType,
        PAPER_SIZE = PaperType,
        PaperSize = PaperType,
        PaperTypeLU = PaperType,
        Media = PaperType,
        MediaType = PaperType,
        BORDERLESS = Borderless,
        BORDER_WIDTH = BorderWidthType,
        BorderWidth = BorderWidthType,
        ImageRectNumber = FrameType,
        PrintFinish = PrintFinishType,
        FinishingType = PrintFinishType,
        FinishGloss = PrintFinishType,
        FaceBrighten = AutoCorrectionOnPrinterSide,
    }
}
