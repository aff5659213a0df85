using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows.Data;

namespace OfficeSuite.Framework.Wpf.Converters
{
    /// <summary>
    /// Converts true to True and anything else to False; back, True gives true.
    /// </summary>
    public class BooleanConverter<T> : IValueConverter
    {
        public BooleanConverter(T trueValue, T falseValue)
        {
            True = trueValue;
            False = falseValue;
        }

        public T True { get; set; }

        public T False { get; set; }

        public virtual object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is bool boolean && boolean ? True : False;
        }

        public virtual object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is T typed && EqualityComparer<T>.Default.Equals(typed, True);
        }
    }
}
