/*
 * Holds one appointment reminder as a lead time (TimeValue in TimeType units) plus an optional
 * time of day, with a 15-minute grid of times to pick that time from. GetDefaultReminder supplies
 * the defaults, the StartAtTime setter keeps the grid containing the chosen time, and Equals and
 * Clone work on the timing values.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using OfficeSuite.Calendar.Wpf.Enums;
using Prism.Mvvm;

namespace OfficeSuite.Calendar.Wpf.ViewModels.Appointments;

public class AppointmentReminderViewModel : BindableBase, IEquatable<AppointmentReminderViewModel>
{
    public AppointmentReminderViewModel()
    {
        FillClockItems(StartAtClockItems, new TimeSpan(0));
    }

    /// <summary>
    /// All-day appointments default to 1 day at 09:00, which lies on the initial grid; timed ones
    /// default to 15 minutes with no start time.
    /// </summary>
    public static AppointmentReminderViewModel GetDefaultReminder(bool isAllDay)
    {
        var reminder = new AppointmentReminderViewModel();
        if (isAllDay)
        {
            reminder.TimeType = AppointmentReminderTimeType.Days;
            reminder.TimeValue = 1;
            reminder.StartAtTime = new TimeSpan(9, 0, 0);
        }
        else
        {
            reminder.TimeType = AppointmentReminderTimeType.Minutes;
            reminder.TimeValue = 15;
        }

        return reminder;
    }

    public ulong ReminderId
    {
        get => reminderId;
        set
        {
            this.reminderId = value;
            this.RaisePropertyChanged(nameof(ReminderId));
        }
    }

    public int TimeValue
    {
        get => timeValue;
        set
        {
            this.timeValue = value;
            this.RaisePropertyChanged(nameof(TimeValue));
        }
    }

    public AppointmentReminderTimeType TimeType
    {
        get => timeType;
        set
        {
            this.timeType = value;
            this.RaisePropertyChanged(nameof(TimeType));
        }
    }

    public TimeSpan? StartAtTime
    {
        get => startAtTime;
        set
        {
            this.startAtTime = value;
            // A time off the grid, e.g. 09:10, rebuilds the grid so the current value is one of
            // its items.
            if (startAtTime.HasValue && !StartAtClockItems.Contains(startAtTime.Value))
            {
                FillClockItems(StartAtClockItems, startAtTime.Value);
                this.startAtTime = value;
            }

            this.RaisePropertyChanged(nameof(StartAtTime));
        }
    }

    public ObservableCollection<TimeSpan> StartAtClockItems { get; } = new ObservableCollection<TimeSpan>();

    /// <summary>
    /// Steps back by 15 minutes until less than 15 minutes remain, then adds 15-minute steps until
    /// a full day is reached. So 09:10 gives 00:10, 00:25 up to 23:55, 96 items that share the
    /// offset.
    /// </summary>
    private static void FillClockItems(ICollection<TimeSpan> collection, TimeSpan timeSpan)
    {
        collection.Clear();

        TimeSpan clockItem = timeSpan;
        while (clockItem.TotalMinutes >= 15)
        {
            clockItem = clockItem.Subtract(new TimeSpan(0, 0, 15, 0));
        }
        while (clockItem.TotalDays < 1)
        {
            collection.Add(clockItem);
            clockItem = clockItem.Add(new TimeSpan(0, 0, 15, 0));
        }
    }

    /// <summary>
    /// ReminderId is not compared, so reminders with different ids but the same timing are equal.
    /// </summary>
    public bool Equals(AppointmentReminderViewModel other)
    {
        if (other != null)
        {
            if (StartAtTime == other.StartAtTime && TimeType == other.TimeType && TimeValue == other.TimeValue)
            {
                return true;
            }
        }

        return false;
    }
    
    /// <summary>
    /// StartAtTime goes through its setter, so the copy gets a grid that contains it.
    /// </summary>
    public AppointmentReminderViewModel Clone()
    {
        return new AppointmentReminderViewModel
        {
            ReminderId = this.ReminderId,
            StartAtTime = this.StartAtTime,
            TimeType = this.TimeType,
            TimeValue = this.TimeValue,
        };
    }

    private ulong reminderId;

    private int timeValue;
    private AppointmentReminderTimeType timeType;
    private TimeSpan? startAtTime;
}
