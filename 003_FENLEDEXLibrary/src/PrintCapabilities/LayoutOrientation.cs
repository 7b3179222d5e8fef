/*
 * Page orientation choice: None (0) means unset, then Portrait and Landscape.
 */
namespace FENLEDEX.Library.PrintCapabilities
{
    public enum LayoutOrientation
    {
        None,
        Portrait,
        Landscape,
    }
}
