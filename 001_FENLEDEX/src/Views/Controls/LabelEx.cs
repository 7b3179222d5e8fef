/*
 * Extends Label with two bindable font-size bounds that styles, bindings or XAML can set:
 * MinFontSize, which defaults to 5, and MaxFontSize, which defaults to 50. The class itself only
 * stores these values.
 */
using Xamarin.Forms;
namespace FENLEDEX.Views.Controls
{
    public class LabelEx : Label
    {
        /// <summary>
        /// The callback routes bound values through the CLR setter. Nothing here checks that
        /// MinFontSize stays at or below MaxFontSize.
        /// </summary>
        public static readonly BindableProperty MinFontSizeProperty = BindableProperty.Create("MinFontSize", typeof(double), typeof(LabelEx), 5.0, BindingMode.OneWay, null, delegate (BindableObject bindable, object oldValue, object newValue)
        {
            ((LabelEx)bindable).MinFontSize = (double)newValue;
        });
        public static readonly BindableProperty MaxFontSizeProperty = BindableProperty.Create("MaxFontSize", typeof(double), typeof(LabelEx), 50.0, BindingMode.OneWay, null, delegate (BindableObject bindable, object oldValue, object newValue)
        {
            ((LabelEx)bindable).MaxFontSize = (double)newValue;
        });
        public double MinFontSize 
        {
            get
            {
                return (double)GetValue(MinFontSizeProperty);
            }
            set
            {
                SetValue(MinFontSizeProperty, value);
            }
        }
        public double MaxFontSize
        {
            get
            {
                return (double)GetValue(MaxFontSizeProperty);
            }
            set
            {
                SetValue(MaxFontSizeProperty, value);
            }
        }
    }
}
