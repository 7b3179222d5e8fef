/*
 * Border width levels; the upper-case names are aliases that share the same values.
 */
namespace FENLEDEX.Library.PrintCapabilities
{
    /// <summary>　白枠の太さ　</summary>
    public enum BorderWidthType
    {
        None,
        Narrow,
        Normal,
        Wide,
        NARROW = Narrow,
        NORMAL = Normal,
        WIDE = Wide,
    }
}
