/*
 * Gives each list cell a two-state background. The base renderer builds the cell view, then a
 * StateListDrawable shows PressedCellColor when the given state is on and NomalCellColor
 * otherwise. A new drawable is built on every GetCellCore call, including calls for recycled
 * cells.
 */
using Android.Content;
using Android.Graphics.Drawables;
using Android.Views;
using FENLEDEX.Views.Controls;
using Xamarin.Forms.Platform.Android;

[assembly: Xamarin.Forms.Platform.Android.ExportRenderer(typeof(FENLEDEX.Views.Controls.ViewCellEx), typeof(FENLEDEX.Android.Views.Controls.ViewCellExRenderer))]

namespace FENLEDEX.Android.Views.Controls;

public class ViewCellExRenderer : ViewCellRenderer
{
    protected override global::Android.Views.View GetCellCore(Xamarin.Forms.Cell item, global::Android.Views.View convertView, ViewGroup parent, Context context)
	{
		global::Android.Views.View cellCore = base.GetCellCore(item, convertView, parent, context);
		if (cellCore != null)
		{
			global::Android.Graphics.Color normalStateColor = (item as ViewCellEx).NomalCellColor.ToAndroid();
			global::Android.Graphics.Color pressedStateColor = (item as ViewCellEx).PressedCellColor.ToAndroid();
			ColorDrawable colorDrawable = new ColorDrawable(normalStateColor);
			ColorDrawable colorDrawable2 = new ColorDrawable(pressedStateColor);
			StateListDrawable stateListDrawable = new StateListDrawable();
			// A negative id in AddState matches when that state is absent, so the second entry
			// applies whenever the first does not.
			stateListDrawable.AddState(new int[1] { 16842919 }, colorDrawable2);
			stateListDrawable.AddState(new int[1] { -16842919 }, colorDrawable);
			cellCore.SetBackground(stateListDrawable);
		}
		return cellCore;
	}
}
