/*
 * Builds the data template that draws one decoration item as a centered grid whose offset, size
 * and rotation follow the item's bound properties, with a bitmap view inside that shows the item's
 * image.
 */
using FENLEDEX.Models.Layout.DecorationItem.Base;
using Xamarin.Forms;

namespace FENLEDEX.Views.Controls.Decoration
{
    public partial class DecorationItemTemplate : ResourceDictionary
    {
        private static DataTemplate CreateDecorationItemDataTemplate()
        {
            // The factory delegate runs once for each item the template renders, so every item
            // gets its own grid, trigger and bitmap view.
            return new DataTemplate(() =>
            {
                var grid = new Grid
                {
                    HorizontalOptions = LayoutOptions.Center,
                    VerticalOptions = LayoutOptions.Center,
                    InputTransparent = false
                };
                // These bindings name no source, so they resolve against the BindingContext that
                // the host gives the generated grid, meaning the decoration item.
                grid.SetBinding(VisualElement.TranslationXProperty, nameof(BaseDecorationItem.ShiftX));
                grid.SetBinding(VisualElement.TranslationYProperty, nameof(BaseDecorationItem.ShiftY));
                grid.SetBinding(VisualElement.WidthRequestProperty, nameof(BaseDecorationItem.ContentsWidth));
                grid.SetBinding(VisualElement.HeightRequestProperty, nameof(BaseDecorationItem.ContentsHeight));
                grid.SetBinding(VisualElement.RotationProperty, nameof(BaseDecorationItem.Rotation));

                // While CanSelect matches the trigger value, the setter makes the grid input
                // transparent so taps reach what lies beneath it; otherwise the grid keeps
                // InputTransparent false.
                var notSelectableTrigger = new DataTrigger(typeof(Grid))
                {
                    Binding = new Binding("CanSelect"),
                    Value = "false"
                };
                notSelectableTrigger.Setters.Add(new Setter
                {
                    Property = VisualElement.InputTransparentProperty,
                    Value = true
                });
                grid.Triggers.Add(notSelectableTrigger);

                // Fill options stretch the bitmap over the grid's requested contents width and
                // height.
                var bitmapView = new SKBitmapView
                {
                    HorizontalOptions = LayoutOptions.Fill,
                    VerticalOptions = LayoutOptions.Fill
                };
                bitmapView.SetBinding(SKBitmapView.SourceProperty, nameof(BaseDecorationItem.ImageName));
                grid.Children.Add(bitmapView);

                return grid;
            });
        }
    }
}
