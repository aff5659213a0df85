/*
 * Formats an appointment's start and end into a short "when" text for the schedule view. It hands
 * the work to a calendar event descriptor that is resolved once from the service locator.
 */
using System;
using System.Windows.Data;
using CommonServiceLocator;
using Telerik.Windows.Controls;
using OfficeSuite.Organizer.Core.Interfaces;

namespace OfficeSuite.Calendar.Wpf.Converters
{
    internal class AppointmentItemProxyToEventDurationConverter : IMultiValueConverter
    {
        /// <summary>
        /// Resolved on the first Convert call and shared by every instance; the false argument
        /// creates the Lazy without thread synchronization.
        /// </summary>
        private static Lazy<ICalendarEventDescriptor> eventDescriptorLazy = new Lazy<ICalendarEventDescriptor>(() => ServiceLocator.Current.GetInstance<ICalendarEventDescriptor>(), false);

        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            string shortWhenDescription = null;

            // At least two bound values are required even though only the first is read;
            // otherwise, or when the first value is not an AppointmentItemProxy, the result is
            // null.
            if (values != null && values.Length > 1)
            {
                AppointmentItemProxy appointment = values[0] as AppointmentItemProxy;
                if (appointment != null)
                {
                    var start = appointment.Start;
                    var end = appointment.End;

                    shortWhenDescription = eventDescriptorLazy.Value.GetWhenDescriptionShort(start, end, appointment.Appointment.IsAllDayEvent, false);
                }
            }

            return shortWhenDescription;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
