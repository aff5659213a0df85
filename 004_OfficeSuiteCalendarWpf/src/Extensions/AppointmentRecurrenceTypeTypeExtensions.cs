/*
 * Maps recurrence types and recurrence-end types to their localized display strings from
 * OfficeStrings.
 */
using OfficeSuite.Calendar.Wpf.Enums;
using OfficeSuite.Localization.Resources;
using System;

namespace OfficeSuite.Calendar.Wpf.Extensions
{
    public static class AppointmentRecurrenceTypeTypeExtensions
    {
        /// <summary>
        /// Each of the five listed values maps to one resource string. Any other value, such as an
        /// undefined integer cast to the enum, throws an ArgumentException whose message names the
        /// value.
        /// </summary>
        public static string ToDescription(this AppointmentRecurrenceType recurrenceType)
        {
            return recurrenceType switch
            {
                AppointmentRecurrenceType.Never => OfficeStrings.OSM_CalendarRecurrenceNever,
                AppointmentRecurrenceType.Daily => OfficeStrings.OSM_CalendarRecurrenceDaily,
                AppointmentRecurrenceType.Weekly => OfficeStrings.OSM_CalendarRecurrenceWeekly,
                AppointmentRecurrenceType.Monthly => OfficeStrings.OSM_CalendarRecurrenceMonthly,
                AppointmentRecurrenceType.Yearly => OfficeStrings.OSM_CalendarRecurrenceYearly,
                _ => throw new ArgumentException(string.Format("Unsupported value AppointmentRecurrenceType value '{0}'", recurrenceType)),
            };
        }
    }

    public static class AppointmentRecurrenceEndsTypeExtensions
    {
        /// <summary>
        /// Uses the same scheme for the three end types, and any unlisted value throws
        /// ArgumentException.
        /// </summary>
        public static string ToDescription(this AppointmentRecurrenceEndsType endsType)
        {
            return endsType switch
            {
                AppointmentRecurrenceEndsType.Never => OfficeStrings.OSM_CalendarRecurrenceEndsNever,
                AppointmentRecurrenceEndsType.OnDate => OfficeStrings.OSM_CalendarRecurrenceEndsOnDate,
                AppointmentRecurrenceEndsType.After => OfficeStrings.OSM_CalendarRecurrenceEndsAfter,
                _ => throw new ArgumentException(string.Format("Unsupported value AppointmentRecurrenceEndsType value '{0}'", endsType)),
            };
        }
    }
}
