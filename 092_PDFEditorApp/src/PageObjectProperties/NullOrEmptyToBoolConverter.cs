/*
 * Converts a value to a boolean that is true for a null or empty string and false otherwise.
 * Invert negates the result, and ConvertBack always throws.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace PDFEditorApp.PageObjectProperties
{
    public class NullOrEmptyToBoolConverter : IValueConverter
    {
        public bool Invert { get; set; }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The as cast turns any non-string into null, so such a value yields true, or false
            // when Invert is set.
            bool result = string.IsNullOrEmpty(value as string);
            if (Invert)
            {
                return !result;
            }

            return result;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
