using System;
using System.Globalization;
using System.Windows.Data;

namespace MiraLor.Utils.ValueConverters
{
    /// <summary>
    /// Base of the one-way converters of several bound values into one.
    /// </summary>
    public abstract class BaseMultiValueConverter : IMultiValueConverter
    {
        public abstract object Convert(object[] values, Type targetType, object parameter, CultureInfo culture);

        public virtual object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
