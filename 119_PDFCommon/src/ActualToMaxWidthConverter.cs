/*
 * One-way WPF binding converter that turns an incoming double width into 30 percent of it;
 * converting back is not supported.
 */
using System;
using System.Windows.Data;

namespace PDFCommon
{
    public class ActualToMaxWidthConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Example: 500 becomes 150.
            return (double)value * 0.3;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
