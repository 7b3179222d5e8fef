/*
 * Builds, in code, the views used to show image and date decoration items, binding each view's
 * properties by name to the bound item's properties. Converters are looked up by key, first in
 * this resource dictionary and then in the application's resources.
 */
using Xamarin.Forms;
namespace FENLEDEX.Views.Controls.Decoration {
    public partial class DecorationItemTemplate : ResourceDictionary {
        private object LoadImageItemTemplate() {
            var imageViewTemplate = new Image();
            // The image source passes through the converter found under this key; if none is
            // found, the binding gets a null converter and the raw value is used.
            imageViewTemplate.SetBinding(Image.SourceProperty, new Binding("ImageName", converter: FindConverter("imageSourceConverter")));
            imageViewTemplate.SetBinding(VisualElement.WidthRequestProperty, new Binding("ContentsWidth"));
            imageViewTemplate.SetBinding(VisualElement.HeightRequestProperty, new Binding("ContentsHeight"));
            imageViewTemplate.VerticalOptions = LayoutOptions.Center;
            imageViewTemplate.HorizontalOptions = LayoutOptions.Center;
            // Touches pass through to whatever lies beneath rather than being caught here.
            imageViewTemplate.InputTransparent = true;
            return imageViewTemplate;
        }

        private object LoadDateItemTemplate() {
            var CircleTextViewTemplate = new DateDrawView();
            CircleTextViewTemplate.SetBinding(DateDrawView.DateTextProperty, new Binding("DateText"));
            // Positions are fixed values rather than bindings, so every date item places its text
            // bottom-right.
            CircleTextViewTemplate.SetValue(DateDrawView.HorizontalDatePositionProperty, LayoutOptions.End);
            CircleTextViewTemplate.SetValue(DateDrawView.VerticalDatePositionProperty, LayoutOptions.End);
            CircleTextViewTemplate.SetBinding(DateDrawView.BaseSizeProperty, new Binding("OriginalBaseSize"));
            CircleTextViewTemplate.SetBinding(DateDrawView.DateBoundsProperty, new Binding("OriginalDateBounds"));
            CircleTextViewTemplate.SetBinding(DateDrawView.IsInvalidProperty, new Binding("IsInvalid"));
            CircleTextViewTemplate.InputTransparent = true;
            return CircleTextViewTemplate;
        }

        /// <summary>
        /// Returns null when the key is absent in both dictionaries or its value is not an
        /// IValueConverter.
        /// </summary>
        private IValueConverter FindConverter(string key) {
            object value;
            if (TryGetValue(key, out value))
                return value as IValueConverter;
            if (Application.Current != null && Application.Current.Resources != null && Application.Current.Resources.TryGetValue(key, out value))
                return value as IValueConverter;
            return null;
        }
    }
}
