/*
 * Decides whether a thumbnail popup may open, from the last dragging state, the selected page
 * ranges and the hovered item index. It returns true only when no drag was in progress and either
 * the selection is a single page or the hovered page lies outside every selected range. If an
 * input is unset or the ranges are null, the popup is allowed.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using QuareFen.Wpf.Converters;

namespace PDFCommon.Converters
{
    public class ShowThumbnailPopupConverter : BaseMultiValueConverter
    {
        public override object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            if (values[0] != DependencyProperty.UnsetValue
                && values[1] != DependencyProperty.UnsetValue
                && values[2] != DependencyProperty.UnsetValue
                && values[1] != null)
            {
                var lastDraggingState = (bool)values[0];
                var selectedRanges = values[1] as IEnumerable<PageRange>;
                var hoveredItemIndex = (int)values[2];

                // The range scan runs only for selections that aren't a single page; a single page
                // never blocks the popup.
                var isSingleSelection = IsSingleSelection(selectedRanges);
                var isHoverderItemBetweenSelection = false;
                if (!isSingleSelection)
                {
                    isHoverderItemBetweenSelection = IsHoverdItemBetweenSelection(selectedRanges, hoveredItemIndex);
                }

                return !lastDraggingState && (isSingleSelection || !isHoverderItemBetweenSelection);
            }

            return true;
        }

        /// <summary>
        /// Item indexes start at zero while PageFrom and PageTo are compared as pages starting at
        /// one, hence the +1: hovered index 3 is page 4, which lies inside a range 3 to 5.
        /// </summary>
        private bool IsHoverdItemBetweenSelection(IEnumerable<PageRange> selectedRanges, int hoveredItemIndex)
        {
            var isHoveredItemBetweenSelection = false;
            var hoveredPage = hoveredItemIndex + 1;
            foreach (var range in selectedRanges)
            {
                if (hoveredPage >= range.PageFrom && hoveredPage <= range.PageTo)
                {
                    isHoveredItemBetweenSelection = true;
                    break;
                }
            }

            return isHoveredItemBetweenSelection;
        }

        /// <summary>
        /// A selection counts as single only with exactly one range that spans one page; no ranges
        /// or several give false.
        /// </summary>
        private bool IsSingleSelection(IEnumerable<PageRange> selectedRanges)
        {
            return selectedRanges.Count() == 1 ? selectedRanges.First().PageFrom == selectedRanges.First().PageTo : false;
        }
    }
}
