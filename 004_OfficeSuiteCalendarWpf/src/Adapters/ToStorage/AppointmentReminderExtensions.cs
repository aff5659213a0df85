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

    /// <summary>
    /// The editor's reminder of a stored one, the reverse of ToReminderModel: a timed event's lead
    /// time in the largest whole unit (90 minutes stay minutes, 2 hours are hours); an all-day
    /// event's in whole days before its day, with the time of day it rings at.
    /// </summary>
    public static AppointmentReminderViewModel ToReminderViewModel(this CalendarReminder reminder, bool isAllDay)
    {
        var viewModel = new AppointmentReminderViewModel { ReminderId = reminder.Id };
        int trigger = reminder.TriggerDuration ?? 0;
        const int day = 24 * 60 * 60;
        if (isAllDay)
        {
            int days = Math.Max(0, (-trigger + day - 1) / day);
            viewModel.TimeType = AppointmentReminderTimeType.Days;
            viewModel.TimeValue = days;
            viewModel.StartAtTime = TimeSpan.FromSeconds(trigger + days * day);
            return viewModel;
        }

        int offset = Math.Max(0, -trigger);
        (viewModel.TimeType, viewModel.TimeValue) = offset switch
        {
            _ when offset > 0 && offset % (7 * day) == 0 => (AppointmentReminderTimeType.Weeks, offset / (7 * day)),
            _ when offset > 0 && offset % day == 0 => (AppointmentReminderTimeType.Days, offset / day),
            _ when offset > 0 && offset % 3600 == 0 => (AppointmentReminderTimeType.Hours, offset / 3600),
            _ => (AppointmentReminderTimeType.Minutes, offset / 60),
        };
        return viewModel;
    }
}
