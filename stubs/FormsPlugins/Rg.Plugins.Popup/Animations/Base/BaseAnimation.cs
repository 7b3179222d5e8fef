// Stand-in for Rg.Plugins.Popup.Animations.Base.BaseAnimation (Rg.Plugins.Popup package): durations and
// easings that the XAML sets on an animation.
using System.Threading.Tasks;
using Rg.Plugins.Popup.Contracts;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;

namespace Rg.Plugins.Popup.Animations.Base
{
    public abstract class BaseAnimation : IPopupAnimation
    {
        /// <summary>Length of the appearing animation in milliseconds.</summary>
        public uint DurationIn { get; set; } = 200;

        /// <summary>Length of the disappearing animation in milliseconds.</summary>
        public uint DurationOut { get; set; } = 200;

        public Easing EasingIn { get; set; } = Easing.Linear;

        public Easing EasingOut { get; set; } = Easing.Linear;

        public abstract void Preparing(View content, PopupPage page);

        public abstract void Disposing(View content, PopupPage page);

        public abstract Task Appearing(View content, PopupPage page);

        public abstract Task Disappearing(View content, PopupPage page);
    }
}
