/*
 * Centers the date text of an appointment that spans more than one calendar day and left-aligns it
 * otherwise.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using Telerik.Windows.Controls;

namespace OfficeSuite.Calendar.Wpf.Converters.EventDatesConverters
{
    public class DifferentDatesToTextAligmentConverter : IMultiValueConverter
    {

        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            if (values[0] is AppointmentItem)
            {
                AppointmentItem item = values[0] as AppointmentItem;

                try
                {
                    DateTime startDate = item.Appointment.Start;
                    DateTime endDate = item.Appointment.End;
                    // Timed events of non-zero length are shortened by one millisecond, so an end
                    // exactly at midnight counts on the previous day. For example, 22:00 to 00:00
                    // the next day becomes 23:59:59.999 on the same date and stays left-aligned.
                    if (!item.Appointment.IsAllDayEvent && startDate.Ticks != endDate.Ticks)
                    {
                        endDate = endDate.AddMilliseconds(-1);
                    }

                    return startDate.Date != endDate.Date ? TextAlignment.Center : TextAlignment.Left;
                }
                catch
                {
                    // Any exception while reading the appointment, such as a null Appointment,
                    // falls back to left alignment.
                    return TextAlignment.Left;
                }
            }

            return TextAlignment.Left;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
