/*
 * Returns the angle 90 when the bound width is at least twice the double passed as parameter,
 * otherwise 0; 500 over 200 gives 2.5 and so 90.
 */
using System;
using System.Globalization;
using MiraLor.Utils.ValueConverters;

namespace PDFCommon.Converters
{
    public class ColumnsToAngelConverter : BaseValueConverter
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var width = (double)value;
            var currentThumbnailWidth = (double)parameter;

            var gridWidthRatio = width / currentThumbnailWidth;
            return gridWidthRatio >= 2 ? 90 : 0;
        }
    }
}
