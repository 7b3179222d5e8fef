/*
 * Seven patterns, numbered 1 to 7 after None at 0; the later names are other spellings of these
 * numbers.
 */
namespace FENLEDEX.Library.PrintCapabilities
{
    /// <summary>
    /// オーバーコートの絵柄
    /// </summary>
    public enum OvercoatType
    {
        None,
        OVERCOAT_1,
        OVERCOAT_2,
        OVERCOAT_3,
        OVERCOAT_4,
        OVERCOAT_5,
        OVERCOAT_6,
        OVERCOAT_7,

        NONE = None,
        OFF = None,
        OvercoatNone = None,
        Heart_Rotate = OVERCOAT_5,
    }
}
