/*
 * Declares bindable properties that a platform renderer reads to style the button per state: three
 * background image names, three text colours and a font size range. The class holds only values
 * and has no drawing logic. Each property is a plain wrapper over its BindableProperty.
 */
using Xamarin.Forms;

namespace FENLEDEX.Views.Controls
{
    /// <summary>
    /// Button whose background images, text colours and text size range follow its state
    /// (normal, pressed, disabled); the platform renderer applies them.
    /// </summary>
    public class ButtonEx : Button
    {
        /// <summary>
        /// Each of the three image names defaults to null, one for each of the states in the class
        /// summary: normal, pressed and disabled.
        /// </summary>
        public static readonly BindableProperty BackGroundImageNameProperty =
            BindableProperty.Create(nameof(BackGroundImageName), typeof(string), typeof(ButtonEx), null);

        public static readonly BindableProperty HilightBackGroundImageNameProperty =
            BindableProperty.Create(nameof(HilightBackGroundImageName), typeof(string), typeof(ButtonEx), null);

        public static readonly BindableProperty DisableBackGroundImageNameProperty =
            BindableProperty.Create(nameof(DisableBackGroundImageName), typeof(string), typeof(ButtonEx), null);

        /// <summary>
        /// Transparent means "not set": the renderer keeps the platform text colour then.
        /// </summary>
        public static readonly BindableProperty ButtonTextColorProperty =
            BindableProperty.Create(nameof(ButtonTextColor), typeof(Color), typeof(ButtonEx), Color.Transparent);

        /// <summary>
        /// As with ButtonTextColor, Transparent is the unset default here. This colour goes with
        /// the pressed state, and the next one goes with the disabled state.
        /// </summary>
        public static readonly BindableProperty ButtonHilightedTextColorProperty =
            BindableProperty.Create(nameof(ButtonHilightedTextColor), typeof(Color), typeof(ButtonEx), Color.Transparent);

        public static readonly BindableProperty ButtonDisableTextColorProperty =
            BindableProperty.Create(nameof(ButtonDisableTextColor), typeof(Color), typeof(ButtonEx), Color.Transparent);

        /// <summary>
        /// Min below max turns on auto-sizing, equal values fix the size; the defaults (min above
        /// max) leave the text size alone.
        /// </summary>
        public static readonly BindableProperty MinFontSizeProperty =
            BindableProperty.Create(nameof(MinFontSize), typeof(double), typeof(ButtonEx), 0d);

        /// <summary>
        /// The default of -1 is below the default minimum of 0, so an untouched button has min
        /// above max and keeps its text size. Setting only MaxFontSize to 20 gives the range 0 to
        /// 20, which turns auto-sizing on.
        /// </summary>
        public static readonly BindableProperty MaxFontSizeProperty =
            BindableProperty.Create(nameof(MaxFontSize), typeof(double), typeof(ButtonEx), -1d);

        public string BackGroundImageName
        {
            get { return (string)GetValue(BackGroundImageNameProperty); }
            set { SetValue(BackGroundImageNameProperty, value); }
        }

        public string HilightBackGroundImageName
        {
            get { return (string)GetValue(HilightBackGroundImageNameProperty); }
            set { SetValue(HilightBackGroundImageNameProperty, value); }
        }

        public string DisableBackGroundImageName
        {
            get { return (string)GetValue(DisableBackGroundImageNameProperty); }
            set { SetValue(DisableBackGroundImageNameProperty, value); }
        }

        public Color ButtonTextColor
        {
            get { return (Color)GetValue(ButtonTextColorProperty); }
            set { SetValue(ButtonTextColorProperty, value); }
        }

        public Color ButtonHilightedTextColor
        {
            get { return (Color)GetValue(ButtonHilightedTextColorProperty); }
            set { SetValue(ButtonHilightedTextColorProperty, value); }
        }

        public Color ButtonDisableTextColor
        {
            get { return (Color)GetValue(ButtonDisableTextColorProperty); }
            set { SetValue(ButtonDisableTextColorProperty, value); }
        }

        /// <summary>
        /// Values are stored as given, and nothing coerces min and max into order. Only the final
        /// relation between the two values decides whether the size is left alone, auto-sized or
        /// fixed.
        /// </summary>
        public double MinFontSize
        {
            get { return (double)GetValue(MinFontSizeProperty); }
            set { SetValue(MinFontSizeProperty, value); }
        }

        public double MaxFontSize
        {
            get { return (double)GetValue(MaxFontSizeProperty); }
            set { SetValue(MaxFontSizeProperty, value); }
        }
    }
}
