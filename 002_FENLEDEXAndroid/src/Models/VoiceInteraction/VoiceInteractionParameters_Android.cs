/*
 * Supplies fixed Android voice-interaction parameters: every call reports the Collage layout
 * category and the PrintPage intent type.
 */
using FENLEDEX.Library.PrintCapabilities;
using FENLEDEX.Models.VoiceInteraction;

namespace FENLEDEX.Android.Models.VoiceInteraction
{
    public class VoiceInteractionParameters_Android : IVoiceInteractionParameters
    {
        public LayoutCategory GetLayoutCategory()
        {
            // Layout.Collage
            return LayoutCategory.Collage;
        }

        public VoiceInteractionIntentType GetIntentType()
        {
            // print page
            return VoiceInteractionIntentType.PrintPage;
        }
    }
}
