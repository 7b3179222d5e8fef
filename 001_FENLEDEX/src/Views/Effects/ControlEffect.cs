/*
 * Routes to the platform effect registered under the identifier FENLEDEX.Control.
 */
using FENLEDEX.Library;
using Xamarin.Forms;

namespace FENLEDEX.Views.Effects
{
    public class ControlEffect : RoutingEffect
    {
        public ControlEffect() : base("FENLEDEX.Control")
        {
            
        }
    }
}
