// Stand-in for the namespace Rg.Plugins.Popup.Extensions (Rg.Plugins.Popup package). The app imports it
// but calls none of its extension methods, so this placeholder only makes the namespace exist.
namespace Rg.Plugins.Popup.Extensions
{
    internal static class NavigationExtension
    {
    }
}
