/*
 * Shows an element only for the thumbnail whose index equals the current page. It collapses the
 * element for every other thumbnail and while either input is unset.
 */
using MiraLor.Utils.ValueConverters;
using System;
using System.Globalization;
using System.Windows;

namespace PDFCommon.Converters
{
    public class CurrenPageToVisibilityConverter : BaseMultiValueConverter
    {
        public override object Convert(object[] values, Type targetType, Object parameter, CultureInfo culture)
        {
            // The single & evaluates both checks. If either value is unset the result is
            // Collapsed.
            if (!(values[0] == DependencyProperty.UnsetValue)
                    & !(values[1] == DependencyProperty.UnsetValue))
            {

                var thumbNailIndex = (int)values[0];
                var currentPage = (int)values[1];

                return thumbNailIndex == currentPage ? Visibility.Visible : Visibility.Collapsed;
            }

            return Visibility.Collapsed;
        }
    }
}
