/*
 * Returns true when the bound OvercoatType differs from the one named by the parameter. A value of
 * any other type gives false, and ConvertBack gives null.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace FENLEDEX.Views.Converter
{
    public class IsNotCurrentOvercoatConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            FENLEDEX.Library.Log.DebugLog.Start(
                this
            );

            if (value != null && !string.IsNullOrEmpty(value.ToString()) && value is Library.PrintCapabilities.OvercoatType)
            {
                Library.PrintCapabilities.OvercoatType current = (Library.PrintCapabilities.OvercoatType)value;

                return !current.Equals(GetParameter(parameter));
            }
            return false;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }

        private Library.PrintCapabilities.OvercoatType GetParameter(object parameter)
        {
            if (parameter != null)
            {
                // Enum.Parse reads the parameter's string form, such as "None", case-sensitively.
                // It also accepts numeric strings and throws on names that are not defined.
                return (Library.PrintCapabilities.OvercoatType)Enum.Parse(typeof(Library.PrintCapabilities.OvercoatType), parameter.ToString());
            }

            // With a null parameter, any value other than None gives true.
            return Library.PrintCapabilities.OvercoatType.None;
        }
    }
}
