/*
 * Shows the drop indicator only when the item index in values[0] equals the page index in
 * values[1]. Hidden rather than Collapsed keeps the indicator's layout space, so rows don't shift
 * when it appears.
 */
using System;
using System.Globalization;
using System.Windows;
using MiraLor.Utils.ValueConverters;

namespace PDFCommon.Converters
{
    public class DropIndicatorVisibilityConverter : BaseMultiValueConverter
    {
        public override object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            if (values[0] != DependencyProperty.UnsetValue
                && values[1] != DependencyProperty.UnsetValue)
            {
                var itemIndex = (int)values[0];
                var pageIndex = (int)values[1];
                return itemIndex == pageIndex ? Visibility.Visible : Visibility.Hidden;
            }

            return Visibility.Hidden;
        }
    }
}
