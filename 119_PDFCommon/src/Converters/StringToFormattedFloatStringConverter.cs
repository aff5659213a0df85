/*
 * Shows a numeric string with at most two decimals and no trailing zeros: "3.14159" becomes "3.14"
 * and "2.50" becomes "2.5". Text that doesn't parse comes back unchanged.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace PDFCommon.Converters
{
    public class StringToFormattedFloatStringConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (!double.TryParse(value.ToString(), out var numberValue))
            {
                return value;
            }

            return numberValue.ToString("0.##");
        }

        /// <summary>
        /// Parses with the current culture and returns a float, or 0 when parsing fails.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (float.TryParse(value.ToString(), out var result))
            {
                return result;
            }

            return 0.0f;
        }
    }
}
