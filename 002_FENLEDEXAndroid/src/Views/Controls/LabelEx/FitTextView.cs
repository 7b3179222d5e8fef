using Android.Content;
using FENLEDEX.Common;

namespace FENLEDEX.Android.Views.Controls.LabelEx {
    /// <summary>
    /// Text view that reports the measure specs as its size.
    /// </summary>
    public class FitTextView : AndroidX.AppCompat.Widget.AppCompatTextView {
        public FitTextView(Context context) : base(context) {
        }

        protected override void OnMeasure(int widthMeasureSpec, int heightMeasureSpec) {
            base.OnMeasure(widthMeasureSpec, heightMeasureSpec);
            // The raw MeasureSpec values are passed as the dimensions, so the encoded mode bits
            // become part of the numbers.
            base.SetMeasuredDimension(widthMeasureSpec, heightMeasureSpec);
        }
    }
}
