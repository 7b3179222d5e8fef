/*
 * Returns true when the bound value is not null and its string form is not empty, and false
 * otherwise. Whitespace-only strings count as present. ConvertBack returns null.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace FENLEDEX.Views.Converter
{
    public class PrinterDescriptionConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            bool result = false;
            if (value != null && !string.IsNullOrEmpty(value.ToString()))
            {
                result = true;
            }
            return result;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }
    }
}
