/*
 * Android renderer for the shared LabelEx: it shows the label as a FitTextView and maps its text,
 * color, font style, alignment and font-size range onto the native view. The view is created once,
 * when the first element arrives, and later property changes update that same control. MinFontSize
 * and MaxFontSize are converted from dp to pixels; a true range turns on uniform auto-sizing,
 * equal ends set a fixed size, and a minimum above the maximum applies neither.
 */
using System.ComponentModel;
using Android.Content;
using AndroidX.AppCompat.Widget;
using FENLEDEX.Android.Common;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using static FENLEDEX.Views.Controls.LabelEx;
using Label = FENLEDEX.Views.Controls.LabelEx;

[assembly: Xamarin.Forms.Platform.Android.ExportRenderer(typeof(FENLEDEX.Views.Controls.LabelEx), typeof(FENLEDEX.Android.Views.Controls.LabelEx.LabelExRenderer))]

namespace FENLEDEX.Android.Views.Controls.LabelEx {
    public class LabelExRenderer : ViewRenderer<Label, FitTextView> {
        public LabelExRenderer(Context context) : base(context) {
        }

        protected override void OnElementChanged(ElementChangedEventArgs<Label> e) {
            base.OnElementChanged(e);
            var label = e.NewElement;
            if (label == null)
                return;
            if (Control == null) {
                var fTextView = new FitTextView(Context!) {
                    Text = label.Text
                };
                // Color.Default leaves the native default text color in place.
                if (label.TextColor != Color.Default)
                    fTextView.SetTextColor(label.TextColor.ToAndroid());
                fTextView.SetTypeface(fTextView.Typeface, label.FontAttributes.ToTypefaceStyle());
                var fMin = UIUtils.DpToPixels(label.MinFontSize);
                var fMax = UIUtils.DpToPixels(label.MaxFontSize);
                // Auto-sizing steps by 1 pixel, and the final 0 is TypedValue.COMPLEX_UNIT_PX,
                // matching the pixel values from DpToPixels. For example, sizes 12 and 24
                // auto-size between their pixel equivalents, 16 and 16 give a fixed size, and 20
                // and 10 change nothing.
                if (fMin < fMax)
                    fTextView.SetAutoSizeTextTypeUniformWithConfiguration(fMin, fMax,1, 0);
                else if (fMin == fMax)
                    fTextView.SetTextSize(global::Android.Util.ComplexUnitType.Px, fMin);
                fTextView.Gravity = label.HorizontalTextAlignment.ConvertAlignmentToGravity(label.VerticalTextAlignment);
                SetNativeControl(fTextView);
            }
        }
        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e) {
            base.OnElementPropertyChanged(sender, e);
            // Takes the label from sender and reapplies each handled property to the existing
            // control, using the same conversions as at creation.
            var label = sender as Label;
            if (label == null)
                return;
            if (e.PropertyName == Xamarin.Forms.Label.TextProperty.PropertyName)
                Control.Text = label.Text;
            else if (e.PropertyName == MinFontSizeProperty.PropertyName
                || e.PropertyName == MaxFontSizeProperty.PropertyName) {
                var fMin = UIUtils.DpToPixels(label.MinFontSize);
                var fMax = UIUtils.DpToPixels(label.MaxFontSize);
                if (fMin < fMax)
                    Control.SetAutoSizeTextTypeUniformWithConfiguration(fMin, fMax, 1, 0);
                else if (fMin == fMax)
                    Control.SetTextSize(global::Android.Util.ComplexUnitType.Px, fMin);
            }
            else if (e.PropertyName == Xamarin.Forms.Label.TextColorProperty.PropertyName)
                Control.SetTextColor(label.TextColor.ToAndroid());
            else if (e.PropertyName == Xamarin.Forms.Label.FontAttributesProperty.PropertyName)
                Control.SetTypeface(Control.Typeface, label.FontAttributes.ToTypefaceStyle());
            else if (e.PropertyName == Xamarin.Forms.Label.HorizontalTextAlignmentProperty.PropertyName
                || e.PropertyName == Xamarin.Forms.Label.VerticalTextAlignmentProperty.PropertyName)
                Control.Gravity = label.HorizontalTextAlignment.ConvertAlignmentToGravity(label.VerticalTextAlignment);
        }
    }
}
