using MiraLor.Utils.ValueConverters;
using PDFCommon.ViewModels;
using System;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Windows;

namespace PDFCommon.Converters
{
    public class DropIndicatorVisibilityVirtualizedConverter : BaseMultiValueConverter
    {
        public override object Convert(object[] values, Type targetType, Object parameter, CultureInfo culture)
        {
            // values are the target page range, the ranges collection and the dragged item's
            // index; an UnsetValue in any of them hides the marker.
            if (values[0] != DependencyProperty.UnsetValue
                && values[1] != DependencyProperty.UnsetValue
                && values[2] != DependencyProperty.UnsetValue)
            {
                var targetPageRange  = values[0] as CombineFilesPageRange;
                var targetIndex      = (values[1] as ReadOnlyObservableCollection<CombineFilesPageRange>).IndexOf(targetPageRange);
                var draggedItemIndex = (int)values[2];

                // The marker shows only on the item whose position equals the dragged index; a
                // range missing from the collection gets -1.
                return targetIndex == draggedItemIndex ? Visibility.Visible : Visibility.Hidden;
            }

            return Visibility.Hidden;
        }
    }
}
