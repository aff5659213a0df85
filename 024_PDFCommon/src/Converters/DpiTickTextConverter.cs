/*
 * Builds a tick label such as "300dpi" from the DPI list entry whose index is given as a string
 * parameter. A missing list or a non-numeric parameter gives null.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using QuareFen.Wpf.Converters;

namespace PDFCommon.Converters
{
    public class DpiTickTextConverter : BaseValueConverter
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var dpiArray = value as List<int>;

            if (dpiArray !=null 
                && parameter is string parameterString 
                && int.TryParse(parameterString, out var index))
            {
                // The three-character "dpi" suffix is what BoldIfDpiSelectedConverter strips
                // before it compares.
                return $"{dpiArray[index]}dpi";
            }

            return null;

        }
       
    }
}
