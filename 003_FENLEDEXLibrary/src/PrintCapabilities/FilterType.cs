/*
 * Filter choices; FilterNone aliases None. The order differs from ImageFilter, so their integer
 * values don't line up.
 */
namespace FENLEDEX.Library.PrintCapabilities
{
    public enum FilterType
    {
        None,
        Earybird,
        Hefe,
        ToyCamera_C,
        ToyCamera_W,
        Xpro2,
        BW,
        Sepia,
        Crossprocess,
        PopArt,
        FilterNone = None,
    }
}
