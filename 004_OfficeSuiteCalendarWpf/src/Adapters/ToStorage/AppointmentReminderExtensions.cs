using System;
using OfficeSuite.Calendar.Storage.Entities;
using OfficeSuite.Calendar.Wpf.Enums;
using OfficeSuite.Calendar.Wpf.ViewModels.Appointments;

namespace OfficeSuite.Calendar.Domain.Adapters.ToStorage;

/// <summary>
/// Turns an editor reminder into the stored one: a display alarm whose trigger is the offset in
/// seconds from the event's start, negative before it. An all-day event's reminder at a time of day
/// counts that time from the start of the day, so one day before at 09:00 is -15 hours.
/// </summary>
public static class AppointmentReminderExtensions
{
    public static CalendarReminder ToReminderModel(this AppointmentReminderViewModel reminder, bool isAllDay)
    {
        TimeSpan offset = reminder.TimeType switch
        {
            AppointmentReminderTimeType.Minutes => TimeSpan.FromMinutes(reminder.TimeValue),
            AppointmentReminderTimeType.Hours => TimeSpan.FromHours(reminder.TimeValue),
            AppointmentReminderTimeType.Days => TimeSpan.FromDays(reminder.TimeValue),
            AppointmentReminderTimeType.Weeks => TimeSpan.FromDays(7 * reminder.TimeValue),
            _ => TimeSpan.Zero,
        };

        TimeSpan trigger = -offset;
        if (isAllDay && reminder.StartAtTime.HasValue)
        {
            trigger += reminder.StartAtTime.Value;
        }

        return new CalendarReminder
        {
            Action = "DISPLAY",
            TriggerDuration = (int)trigger.TotalSeconds,
        };
    }
}
