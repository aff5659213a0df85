using System;
using System.Windows;
using System.Windows.Data;
using System.Globalization;

namespace MiraLor.Context
{   
    public class FloatToStringConverter : IValueConverter
    {
        #region IValueConverter Members

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A null source passes through as null, so the target shows nothing.
            if (value == null)
                return null;

            // Formatting here uses the current thread culture.
            return value.ToString();
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Null or non-string input becomes an empty string, which does not parse, so the
            // source is left unset.
            Single number;
            if (!Single.TryParse((value as String) ?? string.Empty, out number))
                return DependencyProperty.UnsetValue;
            return number;
        }

        #endregion
    }
}
