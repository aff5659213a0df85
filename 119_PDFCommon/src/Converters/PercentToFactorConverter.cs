using System;
using System.Globalization;
using MiraLor.Utils.ValueConverters;

namespace PDFCommon.Converters
{
    public class PercentToFactorConverter : BaseValueConverter
    {
        /// <summary>
        /// A percentage becomes the factor that PdfPrintViewModel gives the encoder: 100 gives 1.0
        /// and 250 gives 2.5.
        /// </summary>
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return (double)value / 100.0;
        }
    }
}
