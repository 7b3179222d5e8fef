/*
 * Builds, in code, the visual trees for two item templates of a decoration resource dictionary,
 * each returned as object. The photo template creates a draggable view and gives it its own name
 * scope. It binds the view's position, rotation, size and drag settings to properties of its
 * binding context. The other template is an empty layout that lets touches pass through to what
 * lies beneath.
 */
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;

namespace FENLEDEX.Views.Controls.Decoration
{
    public partial class DecorationItemTemplate : ResourceDictionary
    {
        private static object LoadPhotoItemTemplate()
        {
            var baseLayout = new DraggableItemView();
            var nameScope = new NameScope();
            // A fresh name scope on each call keeps the "BaseLayout" name local to each item this
            // method creates.
            NameScope.SetNameScope(baseLayout, nameScope);
            ((INameScope)nameScope).RegisterName("BaseLayout", baseLayout);
            // StyleId is filled only when unset, so any value already present is kept.
            if (baseLayout.StyleId == null)
            {
                baseLayout.StyleId = "BaseLayout";
            }

            baseLayout.HorizontalOptions = LayoutOptions.Center;
            baseLayout.VerticalOptions = LayoutOptions.Center;
            baseLayout.SetValue(Grid.RowSpacingProperty, 0d);
            baseLayout.SetValue(Grid.ColumnSpacingProperty, 0d);

            // These bindings are two-way, so offsets changed by dragging are written back to
            // ShiftX and ShiftY; the other bindings use each property's default mode.
            baseLayout.SetBinding(VisualElement.TranslationXProperty, new Binding("ShiftX", BindingMode.TwoWay));
            baseLayout.SetBinding(VisualElement.TranslationYProperty, new Binding("ShiftY", BindingMode.TwoWay));
            baseLayout.SetBinding(VisualElement.RotationProperty, new Binding("Rotation"));
            baseLayout.SetBinding(VisualElement.WidthRequestProperty, new Binding("ContentsWidth"));
            baseLayout.SetBinding(VisualElement.HeightRequestProperty, new Binding("ContentsHeight"));
            baseLayout.SetBinding(DraggableItemView.CanDragProperty, new Binding("CanDrag"));
            baseLayout.SetBinding(DraggableItemView.CanSelectProperty, new Binding("CanSelect"));
            // This is a fixed value rather than a binding, so every photo item uses long-tap mode.
            baseLayout.SetValue(DraggableItemView.IsLongTapModeProperty, true);
            baseLayout.SetBinding(DraggableItemView.IsDraggingProperty, new Binding("IsDraging"));
            baseLayout.SetBinding(DraggableItemView.DragAreaRectProperty, new Binding("DragArea"));
            baseLayout.SetBinding(DraggableItemView.DragDetectionAreasProperty, new Binding("DragDetectionAreas"));
            baseLayout.SetBinding(DraggableItemView.EnterAreaProperty, new Binding("EnterDetectionArea"));

            var box = new BoxView
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                BackgroundColor = Color.Transparent
            };
            // The transparent box fills the item, giving it content across its requested size
            // without drawing anything.
            baseLayout.Children.Add(box);

            return baseLayout;
        }

        private static object LoadInputTransparentTemplate()
        {
            var layout = new StackLayout();
            NameScope.SetNameScope(layout, new NameScope());
            // Touches on this layout go to the elements behind it.
            layout.InputTransparent = true;
            return layout;
        }
    }
}
