/*
 * Multi-binding converter that decides whether an event's end time is shown: only when the event
 * has nonzero length and its end falls on a later day than its start.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace OfficeSuite.Calendar.Wpf.Converters.EventDatesConverters
{
    public class EndTimeVisibilityConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            if (!(values[0] is DateTime) || !(values[1] is DateTime))
            {
                return Visibility.Collapsed;
            }

            var eventStartDate = (DateTime) values[0];
            var eventEndDate = (DateTime) values[1];

            // A third input that is already Collapsed keeps the end time hidden whatever the dates
            // are.
            if ((Visibility)values[2] == Visibility.Collapsed)
            {
                return Visibility.Collapsed;
            }

            try
            {
                // The end is treated as exclusive. From 09:00 to the next day's 00:00, the end
                // minus 1 ms is 23:59:59.999 on the start day, so the result is Collapsed. On
                // DateTime.MinValue, AddMilliseconds throws, which lands in the catch.
                return eventStartDate != eventEndDate && eventStartDate.Date != eventEndDate.AddMilliseconds(-1).Date
                    ? Visibility.Visible
                    : Visibility.Collapsed;
            }
            catch
            {
                return Visibility.Collapsed;
            }
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
