/*
 * Tri-state choice: None is 0 and means unset, True is 1, False is 2.
 */
namespace FENLEDEX.Library.PrintCapabilities
{
    public enum FillDots
    {
        None,
        True,
        False,
    }
}
