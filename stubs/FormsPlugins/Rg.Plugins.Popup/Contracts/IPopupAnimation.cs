// Stand-in for Rg.Plugins.Popup.Contracts.IPopupAnimation (Rg.Plugins.Popup package).
using System.Threading.Tasks;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;

namespace Rg.Plugins.Popup.Contracts
{
    public interface IPopupAnimation
    {
        /// <summary>Sets the start state before the popup appears.</summary>
        void Preparing(View content, PopupPage page);

        /// <summary>Restores the state changed by the animation after the popup is gone.</summary>
        void Disposing(View content, PopupPage page);

        Task Appearing(View content, PopupPage page);

        Task Disappearing(View content, PopupPage page);
    }
}
