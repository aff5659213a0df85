/*
 * Picks a font weight for a DPI label: bold when the label without its last three characters
 * matches the DPI stored at the selected index of the list, and normal otherwise.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace PDFCommon.Converters
{
    public class BoldIfDpiSelectedConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // The values must arrive as the selected index, the DPI list and the label text. A
            // wrong type or a label of three characters or fewer falls through to normal weight.
            if (values[0] is int intValue && values[1] is List<int> listDpi && values[2] is string textValue && textValue!=null && textValue.Length>3 && intValue >= 0 && intValue < listDpi.Count)
            {
                // E.g. label "300dpi" becomes "300" and is bold when listDpi[index] is 300; an
                // index outside the list gives normal weight.
                return textValue.Remove(textValue.Length-3).Equals(listDpi[intValue].ToString()) ? FontWeights.Bold : FontWeights.Normal;

            }

            return FontWeights.Normal;
        }


        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
