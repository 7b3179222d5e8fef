/*
 * Image fitting choice: None (0), Crop or Inside.
 */
namespace FENLEDEX.Library.PrintCapabilities
{
    public enum FittingMethod
    {
        None,
        Crop,
        Inside,
    }
}
