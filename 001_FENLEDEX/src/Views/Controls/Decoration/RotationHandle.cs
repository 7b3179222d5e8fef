using Xamarin.Forms;

namespace FENLEDEX.Views.Controls.Decoration
{
    /// <summary>
    /// Handle image that rotates its parent view; the platform renderer turns drags into rotation
    /// and sets IsRotating while it does.
    /// </summary>
    public class RotationHandle : Image
    {
        public static readonly BindableProperty IsRotatingProperty =
            BindableProperty.Create(nameof(IsRotating), typeof(bool), typeof(RotationHandle), false, BindingMode.TwoWay);

        public bool IsRotating
        {
            get { return (bool)GetValue(IsRotatingProperty); }
            set { SetValue(IsRotatingProperty, value); }
        }
    }
}
