/*
 * Decides whether a DPI label is drawn bold. It takes the selected index, the list of DPI values
 * and the label text, and returns FontWeights.Bold only when the label without its last three
 * characters equals the DPI at the selected index; any missing or mismatched input gives Normal.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace PDFCommon.Converters
{
    public class BoldIfDpiSelectedConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            if (!(values[0] is int selectedIndex))
            {
                return FontWeights.Normal;
            }

            var values1 = values[1] as System.Collections.Generic.List<int>;
            if (values1 == null)
            {
                return FontWeights.Normal;
            }
            if (!(values[2] is string currentTextBlockValue))
            {
                return FontWeights.Normal;
            }

            // Labels of three characters or fewer have nothing left once the suffix is cut, so
            // they stay normal.
            if (currentTextBlockValue == null || currentTextBlockValue.Length <= 3)
            {
                return FontWeights.Normal;
            }

            if (selectedIndex < 0 || selectedIndex >= values1.Count)
            {
                return FontWeights.Normal;
            }

            // For example "300dpi" becomes "300" and is compared as text with
            // values1[selectedIndex].ToString().
            var thumbnailDpi = currentTextBlockValue.Remove(currentTextBlockValue.Length - 3);
            return thumbnailDpi.Equals(values1[selectedIndex].ToString()) ? FontWeights.Bold : FontWeights.Normal;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
