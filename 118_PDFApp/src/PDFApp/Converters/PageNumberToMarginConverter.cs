/*
 * Computes a negative margin that moves a page's drop indicator onto the gap before it. The column
 * count is the viewport width divided by the page width with margin, taken from the converter
 * parameter, which must be a boxed double. In a single column, the first page and any indicator
 * type other than 0 get no offset, and the rest are shifted up by the indicator height. In several
 * columns, the first-column pages get no offset, and the rest are shifted left. For example,
 * viewport 700 and parameter 220 give 3 columns, and page 4 with type 0 gives Thickness(-h, 0, h,
 * 0).
 */
using System;
using System.Globalization;
using System.Windows;
using MiraLor.Utils.ValueConverters;

namespace PDFApp.Converters
{
    public class PageNumberToMarginConverter : BaseMultiValueConverter
    {
        public override object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // Any unset binding yields a zero margin before the casts below run.
            if (values[0] == DependencyProperty.UnsetValue || values[1] == DependencyProperty.UnsetValue || values[2] == DependencyProperty.UnsetValue || values[3] == DependencyProperty.UnsetValue)
            {
                return new Thickness(0);
            }

            int pageNumber = (int)values[0];
            double viewportWidth = (double)values[1];
            int dropIndicatorType = (int)values[2];
            double indicatorHeight = (double)values[3];
            double pageWidthWithMargin = (double)parameter;

            // The integer cast truncates, so 700 / 220 gives 3 columns.
            int columns = (int)(viewportWidth / pageWidthWithMargin);

            if (IsOneColumnArrangement(columns))
            {
                return ShouldNotAdjustDropIndicator(pageNumber, dropIndicatorType) ? new Thickness(0) : TopIndicatorUpOffset(indicatorHeight);
            }

            return ShouldNotAdjustDropIndicator(pageNumber, columns, dropIndicatorType) ? new Thickness(0) : LeftIndicatorLeftOffset(indicatorHeight);
        }

        /// <summary>
        /// Used for multi-column layouts. Page 3 with 3 columns is in the first column because 3 %
        /// 3 == 0.
        /// </summary>
        private bool ShouldNotAdjustDropIndicator(int pageNumber, int columns, int rowOrColumn)
        {
            return IsPageInFirstColumn(pageNumber, columns) || IsRightOrBottomDropIndicator(rowOrColumn);
        }

        /// <summary>
        /// The negative top and equal positive bottom move the indicator up without changing the
        /// space it takes.
        /// </summary>
        private Thickness TopIndicatorUpOffset(double indicatorHeight) => new Thickness(0, -indicatorHeight, 0, indicatorHeight);
        private Thickness LeftIndicatorLeftOffset(double indicatorHeight) => new Thickness(-indicatorHeight, 0, indicatorHeight, 0);

        private bool IsOneColumnArrangement(int columnsCount) => columnsCount == 1;
        private bool IsFirstItem(int pageNumber) => pageNumber == 0;
        private bool IsRightOrBottomDropIndicator(int rowOrColumn) => rowOrColumn != 0;
        /// <summary>
        /// Used for the single-column layout, where only page 0 is exempt.
        /// </summary>
        private bool ShouldNotAdjustDropIndicator(int pageNumber, int rowOrColumn) => IsFirstItem(pageNumber) || IsRightOrBottomDropIndicator(rowOrColumn);
        private bool IsPageInFirstColumn(int page, int columns)
        {
            return page % columns == 0;
        }
    }
}
