/*
 * Shows the drop indicator for a page range only when the range's position equals the page index
 * in values[2]. The position isn't bound directly but found with IndexOf in the read-only
 * collection from values[1], so it follows the item's current place in that collection. Until all
 * three inputs are set the indicator is Hidden.
 */
using System;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Windows;
using MiraLor.Utils.ValueConverters;
using PDFCommon.ViewModels;

namespace PDFCommon.Converters
{
    public class DropIndicatorVisibilityVirtualizedConverter : BaseMultiValueConverter
    {
        public override object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            if (values[0] != DependencyProperty.UnsetValue
                && values[1] != DependencyProperty.UnsetValue
                && values[2] != DependencyProperty.UnsetValue)
            {
                var item = values[0] as CombineFilesPageRange;
                var listOfRanges = values[1] as ReadOnlyObservableCollection<CombineFilesPageRange>;
                var itemIndex = listOfRanges.IndexOf(item);

                var pageIndex = (int)values[2];
                return itemIndex == pageIndex ? Visibility.Visible : Visibility.Hidden;
            }

            return Visibility.Hidden;
        }
    }
}
