/*
 * Two converters that scale a bound number by a factor taken from a comma-separated parameter and
 * cap the result. MultiplierConverter returns the scaled number. ThicknessMultiplierConverter
 * returns a Thickness in which each side is either a fixed number or the scaled value. Every part
 * is parsed with the invariant culture, and a part that fails to parse falls back to a default.
 */
using FENLEDEX.Views.Converter;
using System;
using System.Globalization;
using Xamarin.Forms;

namespace FENLEDEX.Views.Converter
{
    public class MultiplierConverter : IValueConverter
    {
        public MultiplierConverter()
        {
        }

        /// <summary>
        /// The parameter is "factor[,max]". Example: with "2,100", a value of 30 gives 60 and a
        /// value of 80 gives 100. Without a parameter the factor is 1 and the cap is int.MaxValue.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            double start = 1;
            double end   = int.MaxValue;

            var paramString = parameter as string;
            var paramSplits = paramString?.Split(',');

            if (paramSplits != null && 0 < paramSplits.Length)
            {
                if (!double.TryParse(paramSplits[0], NumberStyles.Number, CultureInfo.InvariantCulture, out start))
                {
                    start = 1.0;
                }

                if (1 < paramSplits.Length)
                {
                    if (!double.TryParse(paramSplits[1], NumberStyles.Number, CultureInfo.InvariantCulture,
                            out end))
                    {
                        end = int.MaxValue;
                    }
                }
            }

            double valueDouble = 0.0;
            // A value that is not IConvertible, including null, counts as 0.
            if (value is IConvertible)
            {
                valueDouble = ((IConvertible)value).ToDouble(null);
            }

            double result = start * valueDouble;
            // Only an upper cap is applied, so negative results pass through.
            result = (end < result) ? end : result;

            return result;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }
    }

    public class ThicknessMultiplierConverter : IValueConverter
    {
        /// <summary>
        /// The parameter is "left,top,right,bottom,factor[,max]". With fewer than five parts the
        /// result is a zero Thickness.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            double left = 0.0;
            double top = 0.0;
            double right = 0.0;
            double bottom = 0.0;
            double end = int.MaxValue;

            var paramString = parameter as string;
            var paramSplits = paramString?.Split(',');

            if (paramSplits != null && 4 < paramSplits.Length)
            {
                double scale;
                if (!double.TryParse(paramSplits[4], NumberStyles.Number, CultureInfo.InvariantCulture, out scale))
                {
                    scale = 1.0;
                }

                // The value must be a boxed double, because this cast throws on any other type.
                double result = scale * (double)value;
                if (5 < paramSplits.Length)
                {
                    if (!double.TryParse(paramSplits[5], NumberStyles.Number, CultureInfo.InvariantCulture, out end))
                    {
                        end = int.MaxValue;
                    }
                }
                result = (end < result) ? end : result;

                // A side whose part does not parse, such as "*" or an empty part, takes the capped
                // scaled value. Example: "0,*,0,*,2,10" with a value of 8 gives 16, capped to 10,
                // so the result is Thickness(0,10,0,10).
                if (!double.TryParse(paramSplits[0], NumberStyles.Number, CultureInfo.InvariantCulture, out left))
                {
                    left = result;
                }

                if (!double.TryParse(paramSplits[1], NumberStyles.Number, CultureInfo.InvariantCulture, out top))
                {
                    top = result;
                }

                if (!double.TryParse(paramSplits[2], NumberStyles.Number, CultureInfo.InvariantCulture, out right))
                {
                    right = result;
                }

                if (!double.TryParse(paramSplits[3], NumberStyles.Number, CultureInfo.InvariantCulture, out bottom))
                {
                    bottom = result;
                }
            }

            return new Thickness(left, top, right, bottom);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }
    }


}
