/*
 * A ListView subclass that adds no members of its own.
 */
using Xamarin.Forms;

namespace FENLEDEX.Views.Controls
{
    public class ListViewEx:ListView
    {
		public ListViewEx()
		{
		}
    }
}
