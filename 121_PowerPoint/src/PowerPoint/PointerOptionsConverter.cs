using System;
using System.Windows.Media;
using System.Windows.Data;
using System.Globalization;

namespace PowerPoint
{
#pragma warning disable 0659
    /// <summary>
    /// Multi-converter that returns true if the pointer option is
    /// <see cref="PointerOptions.Pen"/> and the specified pen color
    /// equals the color given as parameter
    /// </summary>
    internal class PointerOptionsConverter : IMultiValueConverter
    {
        /// <summary>
        /// This returns false unless there are exactly two values, the first being
        /// PointerOptions.Pen and the second a Color equal to the Color parameter. Wrong counts,
        /// null arrays and wrong types all give false, not an exception.
        /// </summary>
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            if (values == null || values.Length != 2)
                return false;

            if (!(values[0] is PointerOptions))
                return false;

            if (((PointerOptions)values[0]) !=
                PointerOptions.Pen)
                return false;

            if (!(values[1] is Color))
                return false;

            if (!(parameter is Color))
                return false;

            return ((Color)((values[1]))) == ((Color)(parameter));
        }

        /// <summary>
        /// This is a one-way converter. ConvertBack leaves both sources unchanged.
        /// </summary>
        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            return new object[] { Binding.DoNothing, Binding.DoNothing };
        }
    }
#pragma warning restore 0659
}
