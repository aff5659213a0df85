/*
 * Maps a reminder time unit to its localized display string.
 */
using OfficeSuite.Calendar.Wpf.Enums;
using OfficeSuite.Localization.Resources;
using System;

namespace OfficeSuite.Calendar.Wpf.Extensions
{
    public static class AppointmentReminderTimeTypeExtensions
    {
        public static string ToDescription(this AppointmentReminderTimeType reminderType)
        {
            // None yields an empty string instead of a resource, so a caller that shows it
            // displays no unit text. Minutes through Weeks map to their resources, and any other
            // value throws ArgumentException.
            return reminderType switch
            {
                AppointmentReminderTimeType.None => string.Empty,
                AppointmentReminderTimeType.Minutes => OfficeStrings.OSM_Calendar_AppointmentReminderTimeType_Minutes,
                AppointmentReminderTimeType.Hours => OfficeStrings.OSM_Calendar_AppointmentReminderTimeType_Hours,
                AppointmentReminderTimeType.Days => OfficeStrings.OSM_Calendar_AppointmentReminderTimeType_Days,
                AppointmentReminderTimeType.Weeks => OfficeStrings.OSM_Calendar_AppointmentReminderTimeType_Weeks,
                _ => throw new ArgumentException(string.Format("Unsupported value AppointmentReminderTimeType value '{0}'", reminderType)),
            };
        }
    }
}
