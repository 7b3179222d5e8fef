// Stand-in for Rg.Plugins.Popup.Contracts.IPopupPlatform (Rg.Plugins.Popup package): the platform part
// (registered with DependencyService) that puts a popup on the screen and takes it off.
using System.Threading.Tasks;
using Rg.Plugins.Popup.Pages;

namespace Rg.Plugins.Popup.Contracts
{
    public interface IPopupPlatform
    {
        Task AddAsync(PopupPage page);

        Task RemoveAsync(PopupPage page);
    }
}
