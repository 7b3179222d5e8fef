/*
 * Lists ten filter choices with None as 0, the default value; member order fixes each integer
 * value.
 */
namespace FENLEDEX.Library.ImageFilter
{
    public enum ImageFilter
    {
        None,
        BlackWhite,
        Crossprocess,
        Earlybird,
        Hefe,
        POPArt,
        Sepia,
        ToyCamera_Cold,
        ToyCamera_Warm,
        Xpro2,
    }
}
