// Stand-in for Rg.Plugins.Popup.Animations.FadeAnimation (Rg.Plugins.Popup package): fades the popup in
// and out with Xamarin.Forms' own FadeTo.
using System.Threading.Tasks;
using Rg.Plugins.Popup.Animations.Base;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;

namespace Rg.Plugins.Popup.Animations
{
    public class FadeAnimation : BaseAnimation
    {
        private double _defaultOpacity;

        /// <summary>
        /// True fades the whole page (with its dimmed background); false fades only the content.
        /// </summary>
        public bool HasBackgroundAnimation { get; set; } = true;

        public override void Preparing(View content, PopupPage page)
        {
            var target = Target(content, page);
            if (target != null)
            {
                _defaultOpacity = target.Opacity;
                target.Opacity = 0;
            }
        }

        public override void Disposing(View content, PopupPage page)
        {
            var target = Target(content, page);
            if (target != null)
            {
                target.Opacity = _defaultOpacity;
            }
        }

        public override Task Appearing(View content, PopupPage page)
        {
            var target = Target(content, page);
            return target != null ? target.FadeTo(_defaultOpacity, DurationIn, EasingIn) : Task.CompletedTask;
        }

        public override Task Disappearing(View content, PopupPage page)
        {
            var target = Target(content, page);
            if (target == null)
            {
                return Task.CompletedTask;
            }
            _defaultOpacity = target.Opacity;
            return target.FadeTo(0, DurationOut, EasingOut);
        }

        private VisualElement Target(View content, PopupPage page)
        {
            if (HasBackgroundAnimation && page?.Content != null)
            {
                return page;
            }
            return content;
        }
    }
}
