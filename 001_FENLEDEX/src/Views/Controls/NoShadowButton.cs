/*
 * A Button subclass with an empty constructor and no added behaviour.
 */
using Xamarin.Forms;

namespace FENLEDEX.Views.Controls
{
    public class NoShadowButton:Button
    {
        public NoShadowButton()
        {
        }
    }
}
