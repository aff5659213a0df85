/*
 * Chooses a light gray background or transparent for a page item in a drag. The highlight shows
 * when the index in values[1] falls inside a span built from the current index in values[0] and
 * the range under the cursor in values[2].
 */
using System;
using System.Globalization;
using System.Windows;
using QuareFen.Wpf.Converters;
using PDFCommon.ViewModels;
using System.Windows.Media;

namespace PDFCommon.Converters
{
    public class SelectedIndexToRangeBackgroundConverter : BaseMultiValueConverter
    {
        /// <summary>
        /// One brush instance is shared by every highlighted item. Transparent results create a new
        /// brush on each call.
        /// </summary>
        private readonly SolidColorBrush rangeBackgroundBrush = new SolidColorBrush
        {
            Color = (Color)ColorConverter.ConvertFromString("#EEEEEE")
        };
        public override object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            if (values[0] != DependencyProperty.UnsetValue && values[1] != DependencyProperty.UnsetValue && values[2] != DependencyProperty.UnsetValue)
            {
                if (values[0] is int currentIndex
                    && currentIndex >= 0
                    && values[2] is CombineFilesPageRange rangeUnderMouseCursor
                    && rangeUnderMouseCursor != null)
                {

                    var startIndex = currentIndex;
                    var endIndex           = currentIndex;

                    var tmpDraggedItemIndex = (int)values[1];

                    // An expandable range keeps the span at the current index alone. Otherwise the
                    // span widens to cover the range's expandable pages.
                    if (!rangeUnderMouseCursor.CanExpand)
                    {
                        // E.g. current index 7, FirstPage 5, ExpandableFirstPage 3,
                        // ExpandablePagesCount 6 gives startIndex 7-(5-3)=5 and endIndex 5+6-1=10.
                        // Indices 5 to 10 are then highlighted.
                        startIndex = currentIndex - (rangeUnderMouseCursor.FirstPage - rangeUnderMouseCursor.ExpandableFirstPage);
                        endIndex   = startIndex + rangeUnderMouseCursor.ExpandablePagesCount - 1;
                    }

                    if (tmpDraggedItemIndex < startIndex || tmpDraggedItemIndex > endIndex)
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
