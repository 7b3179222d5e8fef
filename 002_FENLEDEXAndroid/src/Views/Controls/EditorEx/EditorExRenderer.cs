/*
 * Adapts the Xamarin.Forms editor for EditorEx on Android. When attached, the native field is kept
 * from opening the full-screen landscape keyboard editor and its text is centred vertically. When
 * an EditorEx is hidden, the soft keyboard is dismissed for the control's window.
 */
using Android.Text;
using Android.Graphics;
using Android.Content;
using Android.Runtime;
using Android.Widget;
using Android.Views;
using Android.Views.InputMethods;

using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

using FENLEDEX.Views.Controls;

[assembly: Xamarin.Forms.Platform.Android.ExportRenderer(typeof(FENLEDEX.Views.Controls.EditorEx), typeof(FENLEDEX.Android.Views.Controls.EditorEx.EditorExRenderer))]

namespace FENLEDEX.Android.Views.Controls.EditorEx
{
    public class EditorExRenderer : global::Xamarin.Forms.Platform.Android.EditorRenderer
	{
        public EditorExRenderer(Context context) : base(context)
        {
        }

        protected override void OnElementChanged(ElementChangedEventArgs<global::Xamarin.Forms.Editor> e)
		{
			base.OnElementChanged(e);
			if (Control != null) {
                // This assignment replaces the whole ImeOptions value, so any action flag set
                // before it is dropped.
                Control.ImeOptions = ImeAction.ImeFlagNoFullscreen;
                Control.Gravity = GravityFlags.CenterVertical;
            }
		}

        protected override void OnElementPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);
			if (e.PropertyName == global::Xamarin.Forms.View.IsVisibleProperty.PropertyName)
			{
                // Only hiding has an effect; showing the editor again does not bring the keyboard
                // back. If the sender is not an EditorEx, the cast gives null and the comparison
                // is false.
                if ((sender as global::FENLEDEX.Views.Controls.EditorEx)?.IsVisible == false)
                {
                    var imm = (InputMethodManager)this.Context.GetSystemService(Context.InputMethodService);
                    imm.HideSoftInputFromWindow(this.Control.WindowToken, HideSoftInputFlags.NotAlways);
                }
			}
        }
	}
}
