/*
 * Base for value converters that can be used directly as XAML markup extensions. ProvideValue
 * returns a lazily created T instead of this instance.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Markup;

namespace OfficeSuite.Framework.Wpf;

public abstract class ConverterMarkupExtension<T> : MarkupExtension, IValueConverter
   where T : class, new()
{
    /// <summary>
    /// Static in a generic class, so each closed type T gets one cached instance that all its uses
    /// share.
    /// </summary>
    private static T converter;
    public abstract object Convert(object value, Type targetType, object parameter, CultureInfo culture);

    public abstract object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture);

    public override object ProvideValue(IServiceProvider serviceProvider)
    {
        if (converter == null)
        {
            converter = new T();
        }

        return converter;
    }
}
