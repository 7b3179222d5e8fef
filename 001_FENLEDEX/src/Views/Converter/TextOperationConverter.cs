/*
 * Two converters that return true when the bound value equals the value described by the
 * parameter: one compares TextSettingMode values and the other compares Colors. A value of the
 * wrong type gives false. ConvertBack returns null.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace FENLEDEX.Views.Converter
{
    public class IsCurrentSettingModeConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            FENLEDEX.Library.Log.DebugLog.Start(
                this
            );

            if (value != null && !string.IsNullOrEmpty(value.ToString()) && value is Models.Layout.TextSettingMode)
            {
                Models.Layout.TextSettingMode current = (Models.Layout.TextSettingMode)value;
                var result = current == GetParameter(parameter);

                return result;
            }
            return false;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }

        /// <summary>
        /// Accepts the enum itself, a double truncated to int, an int, or a numeric string such as
        /// "2". Any other parameter, including null, maps to None.
        /// </summary>
        private Models.Layout.TextSettingMode GetParameter(object parameter)
        {
            if (parameter is Models.Layout.TextSettingMode)
            {
                return (Models.Layout.TextSettingMode)parameter;
            }
            else if (parameter is double)
            {
                return (Models.Layout.TextSettingMode)(int)(double)parameter;
            }
            else if (parameter is int)
            {
                return (Models.Layout.TextSettingMode)parameter;
            }
            else if (parameter is string)
            {
                // int.Parse throws on a non-numeric string, and nothing here catches it.
                return (Models.Layout.TextSettingMode)int.Parse(parameter as string);
            }

            return Models.Layout.TextSettingMode.None;
        }
    }

    public class IsCurrentColorConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            FENLEDEX.Library.Log.DebugLog.Start(
                this
            );

            if (value != null && !string.IsNullOrEmpty(value.ToString()) && value is Color)
            {
                Color current = (Color)value;

                return current.Equals(GetParameter(parameter));
            }
            return false;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }

        /// <summary>
        /// Turns a color name into ARGB through System.Drawing.Color.FromName and then into a Forms
        /// Color.
        /// </summary>
        private Color GetParameter(object parameter)
        {
            if (parameter != null)
            {
                return Color.FromUint((uint)System.Drawing.Color.FromName(parameter.ToString()).ToArgb());
            }

            // With a null parameter, only a Black value matches.
            return Color.Black;
        }
    }
}
