/*
 * Reads an appointment's iCalendar recurrence ID as ticks, returning 0 when it is absent.
 */
using Microsoft.Exchange.WebServices.Data;
using System;

namespace OfficeSuite.Organizer.Exchange.Extensions
{
    internal static class AppointmentExtensions
    {
        public static long GetICalRecurrenceIdUtcTicks(this Appointment appointment, bool isRootAllDay)
        {
            long iCalRecurrenceIdUtcTicks = 0;

            // TryGetProperty must succeed and the value must be non-null; otherwise the result
            // stays 0.
            if (appointment.TryGetProperty(AppointmentSchema.ICalRecurrenceId, out DateTime? iCalRecurrenceId) && iCalRecurrenceId.HasValue)
            {
                if (isRootAllDay)
                {
                    // All-day roots shift the UTC value into the appointment's start time zone
                    // before taking ticks.
                    iCalRecurrenceIdUtcTicks = TimeZoneInfo.ConvertTimeFromUtc(iCalRecurrenceId.Value, appointment.StartTimeZone).Ticks;
                }
                else
                {
                    iCalRecurrenceIdUtcTicks = iCalRecurrenceId.Value.Ticks;
                }
            }

            return iCalRecurrenceIdUtcTicks;
        }
    }
}
