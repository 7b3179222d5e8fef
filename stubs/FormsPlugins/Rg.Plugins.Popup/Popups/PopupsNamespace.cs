// Placeholder for the namespace Rg.Plugins.Popup.Popups, which the app imports (DecorationItemTemplate.cs)
// but which holds nothing the app uses; it only makes the namespace exist.
namespace Rg.Plugins.Popup.Popups
{
    internal static class PopupsNamespace
    {
    }
}
