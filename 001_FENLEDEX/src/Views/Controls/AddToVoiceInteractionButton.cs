/*
 * A Button subclass that adds no behavior of its own.
 */
using Xamarin.Forms;

namespace FENLEDEX.Views.Controls
{
    public class AddToVoiceInteractionButton : Button
    {
        public AddToVoiceInteractionButton()
        {
        }
    }
}
