/*
 * Decides whether a thumbnail popup may show. It returns false while dragging, and false when a
 * multi-page selection contains the hovered item. Unset inputs or a null range list leave the
 * result true.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;
using QuareFen.Wpf.Converters;

namespace PDFCommon.Converters
{
    public class ShowThumbnailPopupConverter : BaseMultiValueConverter
    {
        public override object Convert(object[] values, Type targetType, Object parameter, CultureInfo culture)
        {
            if (values[0] != DependencyProperty.UnsetValue 
                && values[1] != DependencyProperty.UnsetValue 
                && values[2] != DependencyProperty.UnsetValue 
                && values[1] != null)
            {
                var dragging       = (bool)values[0];
                var selectedRanges = values[1] as IEnumerable<System.Windows.Controls.PageRange>;
                var hoveredIndex   = (int)values[2];

                // A single selection is exactly one range covering exactly one page. In that case
                // the hover position does not matter.
                var isSingleSelection = IsSingleSelection(selectedRanges);

                var isBetweenSelections = false;
                if (!isSingleSelection)
                {
                    isBetweenSelections = IsHoverdItemBetweenSelection(selectedRanges, hoveredIndex);
                }

                // E.g. not dragging, ranges 2-4 and 7-7, hovered index 2 (page 3): page 3 lies in
                // 2-4, so the result is false. Hovered index 4 (page 5) gives true.
                return !dragging && (isSingleSelection || !isBetweenSelections);
            }

            return true;
        }

        private bool IsHoverdItemBetweenSelection(IEnumerable<System.Windows.Controls.PageRange> selectedRanges, int hoveredItemIndex)
        {
            // The hovered index is zero-based, while PageFrom and PageTo are compared as one-based
            // pages, hence the +1.
            var hoveredItemPage = hoveredItemIndex + 1;
            var isBetweenSelections = false;

            foreach (var selectedItem in selectedRanges)
            {
                if (hoveredItemPage >= selectedItem.PageFrom && hoveredItemPage <= selectedItem.PageTo)
                {
                    isBetweenSelections = true;
                    break;
                }
            }

            return isBetweenSelections;
        }

        private bool IsSingleSelection(IEnumerable<System.Windows.Controls.PageRange> selectedRanges)
        {
            // Count() and First() each enumerate the sequence. An empty sequence gives false
            // because the count check comes first.
            return (selectedRanges.Count() == 1 && selectedRanges.First().PageFrom == selectedRanges.First().PageTo);
        }
    }
}
