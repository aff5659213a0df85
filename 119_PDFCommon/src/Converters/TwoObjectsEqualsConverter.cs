/*
 * Multi-value converter that reports whether the first two bound values are equal under
 * object.Equals; any further values are ignored.
 */
using System;
using System.Globalization;
using MiraLor.Utils.ValueConverters;

namespace PDFCommon.Converters
{
    public class TwoObjectsEqualsConverter : BaseMultiValueConverter
    {
        public override object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            return Equals(values[0], values[1]);
        }
    }
}
