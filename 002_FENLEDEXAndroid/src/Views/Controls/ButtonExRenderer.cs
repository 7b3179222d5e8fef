/*
 * Draws the shared ButtonEx element as a native Android button. Its background and text colour
 * follow the enabled and pressed states, and its text size is either fixed or auto-fitting. When
 * an element is attached, the full style is applied once. After that, each bindable-property
 * change re-runs only the matching update: background, text colour or text size. Every update
 * reads its values through the current Element and writes to the native Control, so both must
 * exist before an update runs.
 */
using System;
using System.ComponentModel;
using Android.Animation;
using Android.Graphics.Drawables;
using Android.Content.Res;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

using FENLEDEX.Android.Common;

[assembly: Xamarin.Forms.Platform.Android.ExportRenderer(typeof(FENLEDEX.Views.Controls.ButtonEx), typeof(FENLEDEX.Android.Views.Controls.ButtonExRenderer))]

namespace FENLEDEX.Android.Views.Controls
{
    public class ButtonExRenderer : ButtonRenderer
    {
        public ButtonExRenderer(global::Android.Content.Context context) : base(context)
        {
        }

        /// <summary>
        /// Only a ButtonEx element gets the custom style. Any other Button element keeps the look
        /// the base renderer gives it.
        /// </summary>
        protected override void OnElementChanged(ElementChangedEventArgs<Button> e)
        {
            // The base call must run first because it creates the native Control that
            // InitButtonStyle writes to.
            base.OnElementChanged(e);
            var elementEx = Element as global::FENLEDEX.Views.Controls.ButtonEx;
            if (elementEx == null)
            {
                return;
            }

            InitButtonStyle(elementEx);
        }

        /// <summary>
        /// Sends a property change to the one update that depends on it. Properties that belong to
        /// the plain Button are handled only by the base call.
        /// </summary>
        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);
            var button = Control;
            if (button == null)
            {
                return;
            }

            // All three background image names feed one StateListDrawable, so a change to any one
            // of them rebuilds every state.
            if (e.PropertyName == global::FENLEDEX.Views.Controls.ButtonEx.BackGroundImageNameProperty.PropertyName ||
                e.PropertyName == global::FENLEDEX.Views.Controls.ButtonEx.DisableBackGroundImageNameProperty.PropertyName ||
                e.PropertyName == global::FENLEDEX.Views.Controls.ButtonEx.HilightBackGroundImageNameProperty.PropertyName)
            {
                if (Element != null)
                {
                    UpdateButtonBackground(button);
                    return;
                }
            }
            else if (e.PropertyName == global::FENLEDEX.Views.Controls.ButtonEx.ButtonTextColorProperty.PropertyName ||
                     e.PropertyName == global::FENLEDEX.Views.Controls.ButtonEx.ButtonDisableTextColorProperty.PropertyName ||
                     e.PropertyName == global::FENLEDEX.Views.Controls.ButtonEx.ButtonHilightedTextColorProperty.PropertyName)
            {
                if (Element != null)
                {
                    UpdateButtonTextColor(button);
                    return;
                }
            }
            else if (e.PropertyName == global::FENLEDEX.Views.Controls.ButtonEx.MinFontSizeProperty.PropertyName ||
                     e.PropertyName == global::FENLEDEX.Views.Controls.ButtonEx.MaxFontSizeProperty.PropertyName)
            {
                if (Element != null)
                {
                    UpdateButtonTextSize(button);
                }
            }
        }

        #region private
        /// <summary>
        /// Returns without doing anything while the native Control has not been created yet.
        /// Otherwise it applies the default setting, background, text colour and text size in that
        /// order.
        /// </summary>
        private void InitButtonStyle(global::FENLEDEX.Views.Controls.ButtonEx buttonEx)
        {
            var button = Control;
            if (button == null)
            {
                return;
            }

            UpdateButtonDefaultSetting(button);
            UpdateButtonBackground(button);
            UpdateButtonTextColor(button);
            UpdateButtonTextSize(button);
        }

        private void UpdateButtonDefaultSetting(global::Android.Widget.Button button)
        {
            // Elevation and StateListAnimator are touched only on API levels above 21.
            if ((int)global::Android.OS.Build.VERSION.SdkInt > 21)
            {
                // Set elevation with shadow to 0, to Implement Android with No Shadow
                button.Elevation = 0;
                // Clearing the animator removes the press animation that would otherwise raise the
                // elevation again when the button is touched.
                button.StateListAnimator = null;
            }
        }

        /// <summary>
        /// A StateListDrawable uses the first entry whose states match, so the order of the
        /// AddState calls matters: disabled first, then pressed, then not pressed. For example, a
        /// disabled button that is being pressed matches the first entry and shows the disabled
        /// image. Each null name adds no entry. If all three names are null, the button gets an
        /// empty state list as its background.
        /// </summary>
        private void UpdateButtonBackground(global::Android.Widget.Button button)
        {
            var stateList = new StateListDrawable();
            var element = Element as global::FENLEDEX.Views.Controls.ButtonEx;
            // The `is string` pattern fails on null, so a name that is not set is skipped.
            if (element.DisableBackGroundImageName is string imageName)
            {
                var resouceId = UIUtils.GetResouceId<Resource.Drawable>(imageName);
                var drawable = OSUtils.CreateInstance().GetDrawable(resouceId);
                // A negative attribute id means "this state is not set", so this entry matches a
                // disabled button.
                stateList.AddState(new int[] { -global::Android.Resource.Attribute.StateEnabled }, drawable);
            }

            if (element.HilightBackGroundImageName is string imageName2)
            {
                var resouceId = UIUtils.GetResouceId<Resource.Drawable>(imageName2);
                var drawable = OSUtils.CreateInstance().GetDrawable(resouceId);
                stateList.AddState(new int[] { global::Android.Resource.Attribute.StatePressed }, drawable);
            }

            if (element.BackGroundImageName is string imageName3)
            {
                var resouceId = UIUtils.GetResouceId<Resource.Drawable>(imageName3);
                var drawable = OSUtils.CreateInstance().GetDrawable(resouceId);
                // This entry matches every unpressed button, so it has to come after the disabled
                // entry or it would also cover disabled buttons.
                stateList.AddState(new int[] { -global::Android.Resource.Attribute.StatePressed }, drawable);
            }

            button.SetBackground(stateList);
        }

        /// <summary>
        /// Uses the same first-match order as the background: disabled, then pressed, then not
        /// pressed.
        /// </summary>
        private void UpdateButtonTextColor(global::Android.Widget.Button button)
        {
            var states = new System.Collections.Generic.List<int[]>();
            var colors = new System.Collections.Generic.List<int>();

            var element = Element as global::FENLEDEX.Views.Controls.ButtonEx;
            var defaultColor = element.ButtonDisableTextColor;
            var hilightColor = element.ButtonHilightedTextColor;
            var color = element.ButtonTextColor;
            // Transparent in any of the three colours is treated as "not set". The whole update is
            // skipped and the text colour the button already has stays. For example, leaving
            // ButtonTextColor Transparent means none of the three colours is applied.
            if (defaultColor == Color.Transparent || hilightColor == Color.Transparent || color == Color.Transparent)
            {
                return;
            }

            states.Add(new int[] { -global::Android.Resource.Attribute.StateEnabled });
            colors.Add(defaultColor.ToAndroid());

            states.Add(new int[] { global::Android.Resource.Attribute.StatePressed });
            colors.Add(hilightColor.ToAndroid());

            states.Add(new int[] { -global::Android.Resource.Attribute.StatePressed });
            colors.Add(color.ToAndroid());

            ColorStateList textColor = new ColorStateList(states.ToArray(), colors.ToArray());
            button.SetTextColor(textColor);
        }

        /// <summary>
        /// Both sizes are converted from dp to pixels first. If min &lt; max, uniform auto-sizing
        /// runs between them in 1px steps. If they are equal, a fixed size is set. If min &gt; max,
        /// nothing changes and the earlier size or auto-size setup stays.
        /// </summary>
        private void UpdateButtonTextSize(global::Android.Widget.Button button)
        {
            var element = Element as global::FENLEDEX.Views.Controls.ButtonEx;
            var minSize = UIUtils.DpToPixels(element.MinFontSize);
            var maxSize = UIUtils.DpToPixels(element.MaxFontSize);
            if (minSize < maxSize)
            {
                button.SetAutoSizeTextTypeUniformWithConfiguration(minSize, maxSize, 1, (int)global::Android.Util.ComplexUnitType.Px);
            }
            else if (minSize == maxSize)
            {
                button.SetTextSize(global::Android.Util.ComplexUnitType.Px, minSize);
            }
        }
        #endregion
    }
}
