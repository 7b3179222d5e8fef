/*
 * Builds two DataTemplates in code on a partial ResourceDictionary, and each factory lambda makes
 * a fresh view tree per created item. The base template yields a plain Grid that ignores touches.
 * The QR code template yields a draggable view whose position, size, rotation and drag rules come
 * from bindings to the item's BindingContext, with a BoxView filling it.
 */
using System.Collections.Generic;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;
using FENLEDEX.Views.Controls;
using FENLEDEX.Models.Layout.DecorationItem.Base;
using FENLEDEX.Models.Layout.DecorationItem;
using FENLEDEX.Models.Layout;

namespace FENLEDEX.Views.Controls.Decoration
{
	public partial class DecorationItemTemplate : ResourceDictionary
	{
		private DataTemplate BaseDecorationItemTemplate { get; } = new DataTemplate
			(
				() =>
				{
                    var root = new Grid();
                    // Each instance gets its own NameScope, so names inside one item do not clash
                    // with another's.
                    NameScope.SetNameScope(root, new NameScope());
                    // Input transparency lets touches pass through this Grid to what lies beneath
                    // it.
                    root.SetValue(VisualElement.InputTransparentProperty, true);
                    return root;
                }
            );

		private DataTemplate QrCodeItemTemplate { get; } = new DataTemplate
			(
				() =>
				{
                    var view1 = new DraggableItemView();
                    NameScope.SetNameScope(view1, new NameScope());
                    view1.SetValue(View.HorizontalOptionsProperty, LayoutOptions.Center);
                    view1.SetValue(View.VerticalOptionsProperty, LayoutOptions.Center);
                    // TwoWay bindings let drag moves write the new offsets back into the bound
                    // item's ShiftX and ShiftY, not just read them.
                    view1.SetBinding(VisualElement.TranslationXProperty, new Binding("ShiftX", BindingMode.TwoWay));
                    view1.SetBinding(VisualElement.TranslationYProperty, new Binding("ShiftY", BindingMode.TwoWay));
                    view1.SetBinding(VisualElement.WidthRequestProperty, new Binding("ContentsWidth"));
                    view1.SetBinding(VisualElement.HeightRequestProperty, new Binding("ContentsHeight"));
                    view1.SetBinding(VisualElement.RotationProperty, new Binding("Rotation"));
                    view1.SetBinding(DraggableItemView.DragAreaRectProperty, new Binding("DragArea"));
                    // Dragging is enabled only while IsSelect is true; whether the item can be
                    // selected comes separately from CanSelect.
                    view1.SetBinding(DraggableItemView.CanDragProperty, new Binding("IsSelect"));
                    view1.SetBinding(DraggableItemView.CanSelectProperty, new Binding("CanSelect"));
                    var view2 = new BoxView();
                    view2.SetValue(View.HorizontalOptionsProperty, LayoutOptions.FillAndExpand);
                    view2.SetValue(View.VerticalOptionsProperty, LayoutOptions.FillAndExpand);
                    // When CanSelect matches the trigger value "false", the BoxView becomes
                    // input-transparent so touches pass through it; otherwise it still takes
                    // touches.
                    var trigger1 = new DataTrigger(typeof(BoxView));
                    trigger1.Binding = new Binding("CanSelect");
                    trigger1.Value = "false";
                    trigger1.Setters.Add(new Setter { Property = VisualElement.InputTransparentProperty, Value = true });
                    ((ICollection<TriggerBase>)view2.GetValue(VisualElement.TriggersProperty)).Add(trigger1);
                    ((ICollection<View>)view1.Children).Add(view2);
                    return view1;
                }
			);
    }
}
