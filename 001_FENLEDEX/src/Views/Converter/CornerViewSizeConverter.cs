/*
 * Grows a size, or shifts a position, by the shared Margin, which is 4 on every side; the
 * parameter "width", "height", "x" or "y" picks the case, in any letter case. Any other or null
 * parameter passes the value through unchanged.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace FENLEDEX.Views.Converter
{
    class CornerViewSizeConverter : IValueConverter
    {
        /// <summary>
        /// A public static field, so changing it affects every conversion made by any instance.
        /// </summary>
        public static Thickness Margin = new Thickness(4.0f);

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            switch (parameter?.ToString()?.ToLowerInvariant())
            {
                case "width":
                    // Expects a boxed float. Example: 20 becomes 28.
                    return (float)value + Margin.Left + Margin.Right;
                case "height":
                    return (float)value + Margin.Top + Margin.Bottom;
                case "x":
                    // Shifts by half the difference between opposite sides, which is 0 while all
                    // four sides are equal.
                    return (double)value + (Margin.Right - Margin.Left) * 0.5;
                case "y":
                    return (double)value + (Margin.Bottom - Margin.Top) * 0.5;
                default:
                    return value;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value;
        }
    }
}
