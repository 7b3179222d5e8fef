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
            // The MeasureSpec sizes are reported as the dimensions; an unspecified spec falls back
            // to the size the text needs.
            base.SetMeasuredDimension(GetDefaultSize(MeasuredWidth, widthMeasureSpec), GetDefaultSize(MeasuredHeight, heightMeasureSpec));
        }
    }
}
