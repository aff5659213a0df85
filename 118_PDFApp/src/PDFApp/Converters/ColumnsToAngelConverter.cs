/*
 * Returns 90 when the page width (value) is at least twice the parameter width, else 0; 800 / 300
 * ≈ 2.67 gives 90.
 */
using MiraLor.Utils.ValueConverters;
using System;

namespace PDFApp.Converters
{
    public class ColumnsToAngelConverter : BaseValueConverter
    {
        public override object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            double pageWidth = (double)value;
            double width = (double)parameter;
            return pageWidth / width >= 2 ? 90 : 0; 
        }
    }
}
