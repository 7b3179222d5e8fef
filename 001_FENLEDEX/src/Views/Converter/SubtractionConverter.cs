/*
 * Subtracts the first number in a comma-separated parameter from the bound value and can raise the
 * result to a minimum given as the second number.
 */
using FENLEDEX.Views.Controls;
using System;
using System.Globalization;
using Xamarin.Forms;

namespace FENLEDEX.Views.Converter
{
    public class SubtractionConverter : IValueConverter
    {
        public SubtractionConverter()
        {
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            double valueDouble = 0.0;
            double Result = 0.0;

            // A value that is not IConvertible counts as 0.
            if (value is IConvertible)
            {
                valueDouble = ((IConvertible)value).ToDouble(null);
            }

            var paramString = parameter as string;
            var paramSplits = paramString?.Split(',');

            // With no parameter the result is 0.0, not the original value.
            if (paramSplits != null && 0 < paramSplits.Length)
            {
                double subVal;
                if (!double.TryParse(paramSplits[0], NumberStyles.Number, CultureInfo.InvariantCulture, out subVal))
                {
                    // If the first part does not parse, the original value is returned
                    // unconverted.
                    return value;
                }

                Result = valueDouble - subVal;
                if (1 < paramSplits.Length)
                {
                    double minVal;
                    if (!double.TryParse(paramSplits[1], NumberStyles.Number, CultureInfo.InvariantCulture, out minVal))
                    {
                        // If the minimum does not parse, the result is returned without that
                        // floor.
                        return Result;
                    }

                    // Example: a value of 100 with "30,80" gives 70, which is raised to 80.
                    if (Result < minVal)
                    {
                        Result = minVal;
                    }
                }
            }

            return Result;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value;
        }
    }
}
