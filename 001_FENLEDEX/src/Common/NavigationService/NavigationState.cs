using Xamarin.Forms;

namespace FENLEDEX.Common.NavigationService
{
    /// <summary>
    /// Push and Modal match the two kinds of navigation the service offers. None is the default
    /// value, 0.
    /// </summary>
    public enum NavigationState
    {
        None,
        // Pages shown as the navigation root (first page, ReplaceRoot) keep the default value.
        Root = None,
        Push,
        Modal
    }
}
