/*
 * Border color choice: None (0), then White and Black.
 */
namespace FENLEDEX.Library.PrintCapabilities
{
    public enum BorderColor
    {
        None,
        White,
        Black,
    }
}
