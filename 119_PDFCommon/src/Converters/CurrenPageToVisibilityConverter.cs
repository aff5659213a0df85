/*
 * Shows an element only when the current page index in values[0] equals the selected item index in
 * values[1]. Both must be boxed ints, and if either binding is still unset the element is
 * collapsed.
 */
using System;
using System.Globalization;
using System.Windows;
using MiraLor.Utils.ValueConverters;

namespace PDFCommon.Converters
{
    public class CurrenPageToVisibilityConverter : BaseMultiValueConverter
    {
        public override object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            if (!(values[0] == DependencyProperty.UnsetValue)
                & !(values[1] == DependencyProperty.UnsetValue))
            {
                var currentPageIndex = (int)values[0];
                var selectedItemIndex = (int)values[1];
                return currentPageIndex == selectedItemIndex? Visibility.Visible : Visibility.Collapsed;
            }
            return Visibility.Collapsed;
        }
    }
}
