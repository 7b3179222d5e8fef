/*
 * A ButtonEx whose Clicked handler inverts IsToggled and whose Image string is turned into an
 * ImageSource loaded from a file.
 */
using Xamarin.Forms;

namespace FENLEDEX.Views.Controls
{
    /// <summary>
    /// Button that flips IsToggled on each click and shows the image file named by Image.
    /// </summary>
    public class ToggleButton : ButtonEx
    {
        /// <summary>
        /// Two-way, so each flip made by a click is written back to the bound source.
        /// </summary>
        public static readonly BindableProperty IsToggledProperty =
            BindableProperty.Create(nameof(IsToggled), typeof(bool), typeof(ToggleButton), false, BindingMode.TwoWay);

        /// <summary>
        /// Hides the base ImageProperty; a null or empty name clears ImageSource, and any other
        /// string is loaded with ImageSource.FromFile each time it changes.
        /// </summary>
        public static new readonly BindableProperty ImageProperty =
            BindableProperty.Create(nameof(Image), typeof(string), typeof(ToggleButton), null,
                propertyChanged: (bindable, oldValue, newValue) =>
                    ((ToggleButton)bindable).ImageSource = string.IsNullOrEmpty((string)newValue) ? null : ImageSource.FromFile((string)newValue));

        public bool IsToggled
        {
            get { return (bool)GetValue(IsToggledProperty); }
            set { SetValue(IsToggledProperty, value); }
        }

        public new string Image
        {
            get { return (string)GetValue(ImageProperty); }
            set { SetValue(ImageProperty, value); }
        }

        public ToggleButton()
        {
            Clicked += (sender, e) => IsToggled = !IsToggled;
        }
    }
}
