namespace FENLEDEX.Library.PrintCapabilities
{
    /// <summary>
    /// 仕上げ
    /// </summary>
    /// <remarks>
    /// GlossyPrint, Pattern2 and Pattern3 are the finishes the printer takes. The members after
    /// Pattern3 are other spellings used by callers, each the same value as the finish it names.
    /// </remarks>
    public enum PrintFinishType
    {
        GlossyPrint,
        Pattern2,
        Pattern3,

        Glossy = GlossyPrint,
        Gless = GlossyPrint,
        Gloss100 = GlossyPrint,
        PrintFinishHigh = GlossyPrint,
        Pattern = Pattern2,
        Gloss50 = Pattern2,
        PrintFinishMid = Pattern2,
        Frame = Pattern3,
        FineMatte = Pattern3,
        Gloss20 = Pattern3,
        PrintFinishLow = Pattern3,
    }
}
