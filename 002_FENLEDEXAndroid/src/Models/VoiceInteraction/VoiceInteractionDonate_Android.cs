using FENLEDEX.Models.VoiceInteraction;

namespace FENLEDEX.Android.Models.VoiceInteraction {
    public class VoiceInteractionDonate_Android : IVoiceInteractionDonate {
        //PrintRecentPhotosIntent
        public void DonatePrintRecentPhotosIntent(string identifier) {
        }
    }
}
