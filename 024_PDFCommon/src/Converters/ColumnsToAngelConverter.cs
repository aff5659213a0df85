/*
 * Returns an angle of 90 when the column's actual width is at least twice the width given as the
 * parameter, and 0 otherwise.
 */
using MiraLor.Utils.ValueConverters;
using System;
using System.Globalization;

namespace PDFCommon.Converters
{
    public class ColumnsToAngelConverter : BaseValueConverter
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Both the value and the parameter must be boxed doubles or the casts throw.
            var columnActualWidth = (double)value;
            var maxWidth = (double)parameter;

            var grater = (columnActualWidth / maxWidth) >= 2 ? 90 : 0;

            return grater;
        }
    }
}
