using System;
using System.Windows.Media;
using System.Windows.Data;

namespace PDF.Controls
{
    internal class PopoutBackgroundConverter : IValueConverter
    {
        /// <summary>
        /// Null colors fall back to a yellow background; a non-color value makes the cast throw.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            Color? color = (Color?)value;
            if (color != null)
                return new SolidColorBrush(color.Value);
            return new SolidColorBrush(Colors.Yellow);
        }

        /// <summary>
        /// Binding is one way only.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
