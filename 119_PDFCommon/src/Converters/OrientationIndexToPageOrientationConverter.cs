using System;
using System.Globalization;
using MiraLor.Utils.ValueConverters;
using PDFCommon.ViewModels;

namespace PDFCommon.Converters
{
    public class OrientationIndexToPageOrientationConverter : BaseValueConverter
    {
        /// <summary>
        /// The print page's orientation index becomes the orientation the encoder prints with,
        /// through PdfPrintViewModel.ConvertIndexToPageOrientation. No index gives Auto.
        /// </summary>
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is int index
                ? PdfPrintViewModel.ConvertIndexToPageOrientation(index)
                : PDF.XpsPageOrientation.Auto;
        }
    }
}
