/*
 * Builds in code the view for a QR-code decoration item. The result is a white, centered Grid
 * whose shift, size, rotation and visibility are bound to the item's data context. The Grid holds
 * an Image whose source comes from the item's QR image stream through a converter looked up by
 * key. The grid stops taking touches when CanSelect is false.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using FENLEDEX.Models.Layout;
using FENLEDEX.Views.Converter;
using ZXing;
using ZXing.Common;
using FENLEDEX.Models.Layout.DecorationItem.Base;
using FFImageLoading.Forms;
using FENLEDEX.ViewModels;

namespace FENLEDEX.Views.Controls.Decoration
{
	public partial class DecorationItemTemplate : ResourceDictionary
	{
        private sealed partial class QrCodeItemTemplate
        {
            /// <summary>
            /// The dictionary searched first for converters; it must be set before LoadDataTemplate
            /// runs, because FindConverter calls TryGetValue on it.
            /// </summary>
            internal DecorationItemTemplate root;

            internal object LoadDataTemplate()
            {
                var grid = new Grid
                {
                    HorizontalOptions = LayoutOptions.Center,
                    VerticalOptions = LayoutOptions.Center,
                    InputTransparent = false,
                    BackgroundColor = Color.White,
                };
                grid.SetBinding(VisualElement.TranslationXProperty, "ShiftX");
                grid.SetBinding(VisualElement.TranslationYProperty, "ShiftY");
                grid.SetBinding(VisualElement.WidthRequestProperty, "ContentsWidth");
                grid.SetBinding(VisualElement.HeightRequestProperty, "ContentsHeight");
                grid.SetBinding(VisualElement.RotationProperty, "Rotation");
                grid.SetBinding(VisualElement.IsVisibleProperty, "IsEnabledQrCode");

                // When the bound CanSelect value matches "false", this setter makes the grid
                // input-transparent; otherwise the InputTransparent = false set above stays in
                // force.
                var notSelectableTrigger = new DataTrigger(typeof(Grid))
                {
                    Binding = new Binding("CanSelect"),
                    Value = "false",
                };
                notSelectableTrigger.Setters.Add(new Setter
                {
                    Property = VisualElement.InputTransparentProperty,
                    Value = true,
                });
                grid.Triggers.Add(notSelectableTrigger);

                var image = new Image
                {
                    BackgroundColor = Color.Transparent,
                    HorizontalOptions = LayoutOptions.Fill,
                    VerticalOptions = LayoutOptions.Fill,
                };
                // If no converter is found under the key, null is passed and the binding hands
                // QrCodeImageStream to Source unconverted.
                image.SetBinding(Image.SourceProperty, new Binding("QrCodeImageStream", converter: FindConverter("imageSourceConverter")));
                grid.Children.Add(image);

                return grid;
            }

            private IValueConverter FindConverter(string key)
            {
                object converter;
                // Searches this template's dictionary first, then application-wide resources when
                // an Application exists; returns null if neither has the key or the value is not
                // an IValueConverter.
                if (!root.TryGetValue(key, out converter) && Application.Current != null)
                    Application.Current.Resources.TryGetValue(key, out converter);
                return converter as IValueConverter;
            }
        }
    }
}
