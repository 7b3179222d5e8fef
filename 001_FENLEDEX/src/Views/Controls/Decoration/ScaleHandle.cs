using Xamarin.Forms;

namespace FENLEDEX.Views.Controls.Decoration
{
    /// <summary>
    /// Handle image that resizes its parent view; the platform renderer turns drags into
    /// ScaledSize (aspect kept) and sets IsScaling while it does.
    /// </summary>
    public class ScaleHandle : Image
    {
        public static readonly BindableProperty IsScalingProperty =
            BindableProperty.Create(nameof(IsScaling), typeof(bool), typeof(ScaleHandle), false, BindingMode.TwoWay);

        public static readonly BindableProperty ScaledSizeProperty =
            BindableProperty.Create(nameof(ScaledSize), typeof(Size), typeof(ScaleHandle), Size.Zero);

        public bool IsScaling
        {
            get { return (bool)GetValue(IsScalingProperty); }
            set { SetValue(IsScalingProperty, value); }
        }

        public Size ScaledSize
        {
            get { return (Size)GetValue(ScaledSizeProperty); }
            set { SetValue(ScaledSizeProperty, value); }
        }
    }
}
