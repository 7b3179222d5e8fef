using Xamarin.Forms;

namespace FENLEDEX.Views.Controls
{
    /// <summary>
    /// Entry of the app's own type, so the platform can style it apart from plain entries.
    /// </summary>
    public class EntryEx : Entry
    {
    }
}
