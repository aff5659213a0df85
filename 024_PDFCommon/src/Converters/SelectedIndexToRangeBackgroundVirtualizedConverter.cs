/*
 * Works like SelectedIndexToRangeBackgroundConverter for a virtualized list. Instead of an index
 * passed in directly, it tests the position of the item's own range in the ranges collection.
 */
using System;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Windows;
using System.Windows.Media;
using QuareFen.Wpf.Converters;
using PDFCommon.ViewModels;

namespace PDFCommon.Converters
{
    public class SelectedIndexToRangeBackgroundVirtualizedConverter : BaseMultiValueConverter
    {
        /// <summary>
        /// One brush instance is shared by every highlighted item.
        /// </summary>
        private readonly SolidColorBrush rangeBackgroundBrush = new SolidColorBrush
        {
            Color = (Color)ColorConverter.ConvertFromString("#EEEEEE")
        };
        public override object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            if (values[0] != DependencyProperty.UnsetValue && values[1] != DependencyProperty.UnsetValue && values[2] != DependencyProperty.UnsetValue)
            {
                // values[3] is not tested for UnsetValue above; the type pattern rejects it here
                // instead.
                if (values[0] is int currentIndex
                    && currentIndex >= 0
                    && values[3] is CombineFilesPageRange rangeUnderMouseCursor
                    && rangeUnderMouseCursor != null)
                {

                    var startIndex = currentIndex;
                    var endIndex           = currentIndex;

                    var currentRange = values[1] as CombineFilesPageRange;
                    // IndexOf gives -1 for a range not in the collection. That falls outside any
                    // span whose startIndex is zero or more, so the result is transparent.
                    var indexOfCurrentRange = (values[2] as ReadOnlyObservableCollection<CombineFilesPageRange>).IndexOf(currentRange);

                    if (!rangeUnderMouseCursor.CanExpand)
                    {
                        // E.g. current index 4, FirstPage 6, ExpandableFirstPage 6,
                        // ExpandablePagesCount 3 gives startIndex 4 and endIndex 6. Ranges at
                        // positions 4 to 6 are highlighted.
                        startIndex = currentIndex - (rangeUnderMouseCursor.FirstPage - rangeUnderMouseCursor.ExpandableFirstPage);
                        endIndex   = startIndex + rangeUnderMouseCursor.ExpandablePagesCount - 1;
                    }

                    if (indexOfCurrentRange < startIndex || indexOfCurrentRange > endIndex)
                    {
                        return new SolidColorBrush(Colors.Transparent);
                    }

                    return rangeBackgroundBrush;
                }
            }

            return new SolidColorBrush(Colors.Transparent);
        }
    }
}
