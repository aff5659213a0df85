using System;
using System.Globalization;
using System.Windows.Data;

namespace MiraLor.Utils.ValueConverters
{
    /// <summary>
    /// Base of the one-way value converters: a converter that can convert back overrides ConvertBack.
    /// </summary>
    public abstract class BaseValueConverter : IValueConverter
    {
        public abstract object Convert(object value, Type targetType, object parameter, CultureInfo culture);

        public virtual object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
