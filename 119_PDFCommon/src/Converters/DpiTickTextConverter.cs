/*
 * Turns the DPI list into a tick label such as "300dpi", picking the entry whose index is given as
 * a string parameter. A value that isn't a List<int>, or a parameter that isn't an integer string,
 * returns null.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows;
using QuareFen.Wpf.Converters;

namespace PDFCommon.Converters
{
    public class DpiTickTextConverter : BaseValueConverter
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var dpiSettings = value as List<int>;
            if (dpiSettings == null)
            {
                return null;
            }

            if (!(parameter is string s) || !int.TryParse(s, out int index))
            {
                return null;
            }

            return string.Format("{0}dpi", dpiSettings[index]);
        }
    }
}
