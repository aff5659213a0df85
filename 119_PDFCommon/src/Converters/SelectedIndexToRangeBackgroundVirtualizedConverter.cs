/*
 * Shades page rows like SelectedIndexToRangeBackgroundConverter, but the row's position is found
 * by looking up the CombineFilesPageRange from values[1] in the read-only collection from
 * values[2], and the selection's range comes from values[3]. Rows whose position falls inside the
 * span around the selected index get the shared brush; all others get a new transparent brush.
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
        private readonly SolidColorBrush rangeBackgroundBrush = new SolidColorBrush
        {
            Color = (Color)ColorConverter.ConvertFromString("#EEEEEE")
        };

        public override object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // Only the first three inputs are checked for unset here; values[3] is filtered by the
            // type pattern below.
            if (values[0] != DependencyProperty.UnsetValue
                && values[1] != DependencyProperty.UnsetValue
                && values[2] != DependencyProperty.UnsetValue)
            {
                switch (values[0])
                {
                    case int selectedIndex when selectedIndex >= 0:
                        if (values[3] is CombineFilesPageRange range && range != null)
                        {
                            var pageFrom = selectedIndex;
                            var pageTo = selectedIndex;

                            var item = values[1] as CombineFilesPageRange;
                            var listOfRanges = values[2] as ReadOnlyObservableCollection<CombineFilesPageRange>;
                            var itemIndex = listOfRanges.IndexOf(item);

                            // An expandable range shades only the selected row. Otherwise, with
                            // selectedIndex 4, FirstPage 2, ExpandableFirstPage 1 and
                            // ExpandablePagesCount 3, pageFrom is 3 and rows 3 to 5 are shaded.
                            if (!range.CanExpand)
                            {
                                pageFrom = selectedIndex - (range.FirstPage - range.ExpandableFirstPage);
                                pageTo = pageFrom + range.ExpandablePagesCount - 1;
                            }

                            if (itemIndex < pageFrom || itemIndex > pageTo)
                            {
                                return new SolidColorBrush(Colors.Transparent);
                            }

                            return rangeBackgroundBrush;
                        }

                        break;
                }
            }

            return new SolidColorBrush(Colors.Transparent);
        }
    }
}
