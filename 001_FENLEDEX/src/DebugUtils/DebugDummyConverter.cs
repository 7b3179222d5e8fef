/*
 * Pass-through IValueConverter for debugging bindings. In both directions it logs the value, the
 * target type, the parameter and the culture between DebugLog.Start and DebugLog.End markers, then
 * returns the value unchanged.
 */
using System;
using System.Globalization;
using FENLEDEX.Library.Log;

using Xamarin.Forms;

namespace FENLEDEX.DebugUtils
{
    public class DebugDummyConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            DebugLog.Start(this);

            this.OutputLog(value, targetType, parameter, culture);

            DebugLog.End(this);

            // Returning the input as it is makes the binding behave as it would with no converter.
            return value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            DebugLog.Start(this);

            this.OutputLog(value, targetType, parameter, culture);

            DebugLog.End(this);

            return value;
        }

        private void OutputLog(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A null value concatenates as an empty string.
            DebugLog.Info(this, "Value: " + value);
            DebugLog.Info(this, "targetType: " + targetType);
            DebugLog.Info(this, "Parameter: " + parameter);
            DebugLog.Info(this, "culture: " + culture);
        }
    }
}
