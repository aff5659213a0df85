/*
 * Converts a value to Visibility: Collapsed for a null or empty string, otherwise Visible. Invert
 * swaps the two, and conversion back is not supported.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace PDFEditorApp.PageObjectProperties
{
    class FontFamilyVisibilityConverter : IValueConverter
    {
        public bool Invert { get; set; }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Non-string values become null through the as cast and so count as empty. For
            // example, "" gives Collapsed, or Visible when Invert is set.
            bool stringEmpty = string.IsNullOrEmpty(value as string);

            if (Invert)
            {
                stringEmpty = !stringEmpty;
            }

            if (stringEmpty)
            {
                return Visibility.Collapsed;
            }

            return Visibility.Visible;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
