/*
 * Multi-binding converter that computes a margin shifting a page's drop indicator by the
 * indicator's own size. The bound values are the page number, a size that is divided by the
 * parameter to get a column count, a row-or-column flag, and the indicator height. In a one-column
 * layout the indicator moves up unless it belongs to page 0 or the flag is nonzero. With several
 * columns it moves left unless the page starts a row or the flag is nonzero. Any unset input gives
 * a zero margin.
 */
using MiraLor.Utils.ValueConverters;
using System;
using System.Globalization;
using System.Windows;

namespace PDFCommon.Converters
{
    public class PageNumberToMarginConverter : BaseMultiValueConverter
    {
        public override object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            if (values[0] == DependencyProperty.UnsetValue
                || values[1] == DependencyProperty.UnsetValue
                || values[2] == DependencyProperty.UnsetValue
                || values[3] == DependencyProperty.UnsetValue)
            {
                return new Thickness(0);
            }

            var pageNumber = (int)values[0];
            var dropIndicatorSize = (double)values[1];
            var rowOrColumn = (int)values[2];
            var indicatorHeight = (double)values[3];

            var parameterAsDouble = (double)parameter;
            // The column count is values[1] divided by the parameter, truncated; for example, 500
            // / 240 gives 2. A parameter of zero or less means one column. The parameter must be a
            // boxed double, or the cast throws.
            var columnsCount = parameterAsDouble > 0
                ? (int)((double)values[1] / parameterAsDouble)
                : 1;

            if (IsOneColumnArrangement(columnsCount))
            {
                return ShouldNotAdjustDropIndicator(pageNumber, rowOrColumn)
                    ? new Thickness(0)
                    : TopIndicatorUpOffset(indicatorHeight);
            }

            return ShouldNotAdjustDropIndicator(pageNumber, columnsCount,rowOrColumn)
                ? new Thickness(0)
                : LeftIndicatorLeftOffset(indicatorHeight);
        }

        private bool ShouldNotAdjustDropIndicator(int pageNumber, int columns, int rowOrColumn)
        {
            return IsPageInFirstColumn(pageNumber, columns) ||
                IsRightOrBottomDropIndicator(rowOrColumn);
        }

        private Thickness TopIndicatorUpOffset(double indicatorHeight)
        {
            // A negative top and an equal positive bottom move the element up by indicatorHeight
            // without changing the total space it takes.
            return new Thickness(0, -indicatorHeight, 0, indicatorHeight);
        }

        private Thickness LeftIndicatorLeftOffset(double indicatorHeight)
        {
            return new Thickness(-indicatorHeight, 0, indicatorHeight, 0);
        }

        private bool IsOneColumnArrangement(int columnsCount)
        {
            return columnsCount == 1;
        }

        private bool IsFirstItem(int pageNumber)
        {
            return pageNumber == 0;
        }

        private bool IsRightOrBottomDropIndicator(int rowOrColumn)
        {
            return rowOrColumn != 0;
        }

        private bool ShouldNotAdjustDropIndicator(int pageNumber, int rowOrColumn)
        {
            return IsFirstItem(pageNumber) || IsRightOrBottomDropIndicator(rowOrColumn);
        }

        private bool IsPageInFirstColumn(int page, int columns)
        {
            // With 3 columns, pages 0, 3 and 6 are first in their rows. The count can be 0 when
            // values[1] is smaller than the parameter, and the columns >= 1 check keeps the modulo
            // from dividing by zero.
            return columns >= 1 && page % columns == 0;
        }
    }
}
