/*
 * Paints a page row with the shared range brush when the row lies inside the span around the
 * selected index, and with a new transparent brush otherwise. values[0] is the selected index,
 * values[1] the row index and values[2] the selection's CombineFilesPageRange.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Media;
using QuareFen.Wpf.Converters;
using PDFCommon.ViewModels;

namespace PDFCommon.Converters
{
    public class SelectedIndexToRangeBackgroundConverter : BaseMultiValueConverter
    {
        private readonly SolidColorBrush rangeBackgroundBrush = new SolidColorBrush
        {
            Color = (Color)ColorConverter.ConvertFromString("#EEEEEE")
        };

        public override object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            if (values[0] != DependencyProperty.UnsetValue 
                && values[1] != DependencyProperty.UnsetValue
                && values[2] != DependencyProperty.UnsetValue)
            {
                switch (values[0])
                {
                    case int selectedIndex when selectedIndex >= 0:
                        // An expandable range shades only the selected row. Otherwise the span
                        // starts at selectedIndex shifted back by how far FirstPage lies past
                        // ExpandableFirstPage, and runs ExpandablePagesCount rows.
                        if (values[2] is CombineFilesPageRange range && range != null) 
                        {
                            int pageFrom = selectedIndex;
                            int pageTo = selectedIndex;

                            var itemIndex = (int)values[1];

                            if (!range.CanExpand)
                            {
                                // With selectedIndex 10, FirstPage 5, ExpandableFirstPage 3 and
                                // ExpandablePagesCount 6, rows 8 to 13 are shaded.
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

            // A negative or non-int selection, an unset input or a missing range all end here.
            return new SolidColorBrush(Colors.Transparent);
        }
    }
}
