/*
 * Returns true when the bound boxed int is greater than the parameter read as an int. Any value
 * that is not an int gives false. ConvertBack returns null.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace FENLEDEX.Views.Converter
{
    public class IsGteaterThanConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            FENLEDEX.Library.Log.DebugLog.Start(
                this
            );

            // Only a boxed int passes this check, so long, double or string values give false.
            if (value != null && !string.IsNullOrEmpty(value.ToString()) && value is int)
            {
                int current = (int)value;

                return current > GetParameter(parameter);
            }
            return false;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }

        private int GetParameter(object parameter)
        {
            if (parameter is double)
            {
                // Truncates toward zero: a parameter of 2.9 becomes 2, so a value of 3 gives true.
                return (int)(double)parameter;
            }
            else if (parameter is int)
            {
                return (int)parameter;
            }
            else if (parameter is string)
            {
                // int.Parse throws on a non-numeric string, and nothing in this class catches it.
                return int.Parse(parameter as string);
            }

            // Any other parameter type, including null, compares against 0.
            return 0;
        }
    }
}
