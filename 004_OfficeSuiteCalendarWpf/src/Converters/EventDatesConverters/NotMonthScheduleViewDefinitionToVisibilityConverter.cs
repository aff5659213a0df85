/*
 * Shows an element only for schedule view definitions spanning a week or less; any other input
 * leaves the target unchanged.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows;
using Telerik.Windows.Controls;

namespace OfficeSuite.Calendar.Wpf.Converters.EventDatesConverters
{
    public class NotMonthScheduleViewDefinitionToVisibilityConverter : IValueConverter
    {
        public string LocalizedFormat { get; set; }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (!(value is ViewDefinitionBase viewDefinition))
            {
                return Binding.DoNothing;
            }

            // With VisibleDays of 7 the result is Visible; with 8 or more it is Collapsed.
            return viewDefinition.VisibleDays <= 7 ? Visibility.Visible : Visibility.Collapsed;
        }

        /// <summary>
        /// Converting back never writes to the source; Binding.DoNothing leaves it as it is.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return Binding.DoNothing;
        }
    }
}
