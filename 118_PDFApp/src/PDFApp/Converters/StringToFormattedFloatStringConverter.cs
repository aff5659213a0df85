/*
 * Turns numeric text into at most two decimals, parsed with the current culture, so "3.14159"
 * becomes "3.14" and "2.50" becomes "2.5". Text that does not parse is returned unchanged.
 * ConvertBack returns a float, and 0 when parsing fails.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace PDFApp.Converters
{
  internal class StringToFormattedFloatStringConverter : IValueConverter
  {
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
      if (!double.TryParse(value.ToString(), out var res))
      {
        return value;
      }

      return res.ToString("0.##");
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
      return float.TryParse(value.ToString(), out float res) ? res : 0f;
    }

  }
}
