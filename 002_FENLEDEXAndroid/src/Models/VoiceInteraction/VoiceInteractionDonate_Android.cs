/*
 * Registers an IVoiceInteractionDonate with the Xamarin.Forms DependencyService; on Android, the
 * print-recent-photos donation accepts an identifier and does nothing with it.
 */
using FENLEDEX.Models.VoiceInteraction;

[assembly: Xamarin.Forms.Dependency(typeof(FENLEDEX.Android.Models.VoiceInteraction.VoiceInteractionDonate_Android))]

namespace FENLEDEX.Android.Models.VoiceInteraction {
    public class VoiceInteractionDonate_Android : IVoiceInteractionDonate {
        //PrintRecentPhotosIntent
        public void DonatePrintRecentPhotosIntent(string identifier) {
        }
    }
}
