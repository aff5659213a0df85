using PDF.Controls;
using System;
using System.Windows;
using System.Windows.Data;

namespace PDFCommon.Converters
{
    /// <summary>
    /// This converter determined for a given page scroll mode and number of columns if the given viewmode is selected use to select the user control for the current view mode.
    /// The Parameter is the the ViewMode that should be tested against
    /// </summary>
    public class ViewModeConverter : IMultiValueConverter
    {
        /// <summary>
        /// values[0] is the column count and values[1] the page scroll mode; the parameter is the
        /// ViewMode being tested.
        /// </summary>
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (values[0] == DependencyProperty.UnsetValue)
            {
                return false;
            }

            if (values[1] == DependencyProperty.UnsetValue)
            {
                return false;
            }

            var columnsCnt = (int)values[0];
            var pageScrollMode = (PageScrollMode)values[1];

            // Only one or two columns ever match a mode, so other column counts always give false.
            switch ((ViewMode)parameter)
            {
                case ViewMode.SinglePage:
                    return columnsCnt == 1 && pageScrollMode != PageScrollMode.Disabled;
                case ViewMode.TwoPages:
                    return columnsCnt == 2 && pageScrollMode != PageScrollMode.Disabled;
                case ViewMode.Continuous:
                    return columnsCnt == 1 && pageScrollMode == PageScrollMode.Disabled;
                case ViewMode.TwoPagesContinuous:
                    return columnsCnt == 2 && pageScrollMode == PageScrollMode.Disabled;
                // An unknown ViewMode throws instead of silently reporting unselected.
                default:
                    throw new NotImplementedException();
            }
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
