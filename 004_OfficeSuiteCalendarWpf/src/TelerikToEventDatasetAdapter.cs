/*
 * Turns a schedule-view appointment into an event dataset made of a root event and child events.
 * An appointment whose RecurrenceId is zero becomes the root. A root without a recurrence rule is
 * copied as is, while one with a rule becomes a series master carrying frequency, interval, count,
 * until, day, month, hour and minute rules. Its exceptions become deleted-occurrence ticks or one
 * child override per changed occurrence. An appointment with a nonzero RecurrenceId instead
 * becomes the single child occurrence, and the constructor assigns no root for it. Exception dates
 * of timed series are stored as UTC ticks; all-day ones keep their raw ticks.
 */
using System;
using System.Collections.Generic;
using OfficeSuite.Calendar.Domain;
using OfficeSuite.Calendar.Storage.Collections;
using OfficeSuite.Calendar.Storage.Data;
using OfficeSuite.Calendar.Storage.Entities;
using OfficeSuite.Calendar.Wpf.Extensions;
using OfficeSuite.Calendar.Wpf.ViewModels;
using OfficeSuite.Framework;
using OfficeSuite.Storage.Collections;
using Telerik.Windows.Controls.ScheduleView;
using RecurrenceFrequency = OfficeSuite.Calendar.Domain.RecurrenceFrequency;
using ScheduleViewFrequency = Telerik.Windows.Controls.ScheduleView.RecurrenceFrequency;

namespace OfficeSuite.Calendar.Wpf;

class TelerikToEventDatasetAdapter: EventDataset
{
    private readonly ILogger logger;

    public TelerikToEventDatasetAdapter(CalendarAppointment appointment, ILogger logger)
    {
        this.logger = logger;

        // Zero means the appointment is not one occurrence of a series, so it becomes the root.
        // Otherwise it is wrapped as the only child, keeping its RecurrenceId and a UTC recurrence
        // zone id. FolderId must be set on both paths, because .Value throws on null.
        if (appointment.RecurrenceId == 0)
        {
            CreateRoot(appointment);
        }
        else
        {
            var item = new TelerikToEventAdapter(appointment, appointment.FolderId!.Value, logger);
            item.RecurrenceId = appointment.RecurrenceId;
            item.RecurrenceIdTimeZoneId = System.TimeZoneInfo.Utc.Id;
            Children = new List<CalendarEvent> { item };
        }
    }

    /// <summary>
    /// Maps each schedule-view frequency to the domain frequency of the same name; an unknown value
    /// throws ArgumentOutOfRangeException.
    /// </summary>
    private RecurrenceFrequency GetRecurrenceFrequency(RecurrencePattern pattern)
    {
        return pattern.Frequency switch
        {
            ScheduleViewFrequency.None => RecurrenceFrequency.None,
            ScheduleViewFrequency.Secondly => RecurrenceFrequency.Secondly,
            ScheduleViewFrequency.Minutely => RecurrenceFrequency.Minutely,
            ScheduleViewFrequency.Hourly => RecurrenceFrequency.Hourly,
            ScheduleViewFrequency.Daily => RecurrenceFrequency.Daily,
            ScheduleViewFrequency.Weekly => RecurrenceFrequency.Weekly,
            ScheduleViewFrequency.Monthly => RecurrenceFrequency.Monthly,
            ScheduleViewFrequency.Yearly => RecurrenceFrequency.Yearly,
            _ => throw new ArgumentOutOfRangeException(nameof(pattern.Frequency), pattern.Frequency, null)
        };
    }
    
    /// <summary>
    /// Fills Root.ByDay from the weekday flag mask. Root must already hold its start ticks and
    /// zone, which CreateRoot ensures by building Root before calling this.
    /// </summary>
    private void SetDaysOfWeekMask(RecurrenceDays recurrenceDays, int? dayOrdinal, DateTime startTime, RecurrenceFrequency frequency)
    {
        // ByDay is reset even when the method returns early, so an empty mask or a daily rule
        // leaves an empty collection.
        Root.ByDay = new SingleDayOfWeekCollection();

        if (recurrenceDays == RecurrenceDays.None || frequency == RecurrenceFrequency.Daily)
        {
            return;
        }

        // Day difference between the start read back in its stored zone and the appointment's
        // local start date. For example, a stored start falling on the 10th against a local start
        // on the 9th gives 1. Every weekday added below is passed through AddOffset with this
        // value.
        var dayOffset = (Root.StartDateTime.FromUtc(Root.StartDateTimeZoneId).Date - startTime.Date).Days;
        
        // Composite members are skipped so that only single-day flags are tested; a composite that
        // matched HasFlag would otherwise reach the default case and throw.
        foreach (RecurrenceDays value in Enum.GetValues(typeof(RecurrenceDays)))
        {
            switch (value)
            {
                case RecurrenceDays.None:
                case RecurrenceDays.WeekDays:
                case RecurrenceDays.WeekendDays:
                case RecurrenceDays.EveryDay:
                    continue;
            }
            
            if (recurrenceDays.HasFlag(value))
            {
                switch (value)
                {
                    case RecurrenceDays.Sunday:
                        // A missing ordinal is stored as 0.
                        Root.ByDay.Add(new WeekDay(DayOfWeek.Sunday.AddOffset(dayOffset), dayOrdinal ?? 0));
                        break;
                    case RecurrenceDays.Monday:
                        Root.ByDay.Add(new WeekDay(DayOfWeek.Monday.AddOffset(dayOffset), dayOrdinal ?? 0));
                        break;
                    case RecurrenceDays.Tuesday:
                        Root.ByDay.Add(new WeekDay(DayOfWeek.Tuesday.AddOffset(dayOffset), dayOrdinal ?? 0));
                        break;
                    case RecurrenceDays.Wednesday:
                        Root.ByDay.Add(new WeekDay(DayOfWeek.Wednesday.AddOffset(dayOffset), dayOrdinal ?? 0));
                        break;
                    case RecurrenceDays.Thursday:
                        Root.ByDay.Add(new WeekDay(DayOfWeek.Thursday.AddOffset(dayOffset), dayOrdinal ?? 0));
                        break;
                    case RecurrenceDays.Friday:
                        Root.ByDay.Add(new WeekDay(DayOfWeek.Friday.AddOffset(dayOffset), dayOrdinal ?? 0));
                        break;
                    case RecurrenceDays.Saturday:
                        Root.ByDay.Add(new WeekDay(DayOfWeek.Saturday.AddOffset(dayOffset), dayOrdinal ?? 0));
                        break;
                    default:
                        throw new ArgumentOutOfRangeException();
                }
            }
        }
    }

    private void CreateRoot(CalendarAppointment appointment)
    {
        // Root is built before any recurrence field because SetDaysOfWeekMask reads its start and
        // zone.
        Root = new TelerikToEventAdapter(appointment, appointment.FolderId!.Value, logger);

        if (appointment.RecurrenceRule != null)
        {
            // Duration comes from the already converted start and end ticks, so it is measured in
            // the same units as both.
            Root.Duration = Root.EndDate - Root.StartDate;
            Root.RecurrenceType = EventRecurrenceType.SeriesMaster;
            Root.WeekStart = appointment.RecurrenceRule.Pattern.FirstDayOfWeek;
            Root.RecurrenceInterval = appointment.RecurrenceRule.Pattern.Interval;
            Root.Frequency = GetRecurrenceFrequency(appointment.RecurrenceRule.Pattern);
            SetDaysOfWeekMask(appointment.RecurrenceRule.Pattern.DaysOfWeekMask, appointment.RecurrenceRule.Pattern.DayOrdinal, appointment.Start, Root.Frequency);
            // A missing count or until is stored as 0; until is converted to UTC before taking its
            // ticks.
            Root.RecurrenceCount = appointment.RecurrenceRule.Pattern.MaxOccurrences ?? 0;
            Root.Until = appointment.RecurrenceRule.Pattern.RecursUntil?.ToUniversalTime().Ticks ?? 0;
            // Each optional by-rule list is assigned only when the pattern supplies it.
            if (appointment.RecurrenceRule.Pattern.MonthOfYear != null)
            {
                Root.ByMonth = new SingleColumnIntCollection
                {
                    appointment.RecurrenceRule.Pattern.MonthOfYear.Value
                };
            }

            if (appointment.RecurrenceRule.Pattern.DaysOfMonth != null)
            {
                Root.ByMonthDay = new SingleColumnIntCollection();
                Root.ByMonthDay.AddRange(appointment.RecurrenceRule.Pattern.DaysOfMonth);
            }

            if (appointment.RecurrenceRule.Pattern.HoursOfDay != null)
            {
                Root.ByHour = new SingleColumnIntCollection();
                Root.ByHour.AddRange(appointment.RecurrenceRule.Pattern.HoursOfDay);
            }

            if (appointment.RecurrenceRule.Pattern.MinutesOfHour != null)
            {
                Root.ByMinute = new SingleColumnIntCollection();
                Root.ByMinute.AddRange(appointment.RecurrenceRule.Pattern.MinutesOfHour);
            }

            // An exception with no appointment is a deleted occurrence recorded as a tick. One
            // with an appointment becomes an override child whose RecurrenceId is also listed on
            // the root.
            var changeExceptions = new List<CalendarEvent>();
            foreach (var exception in appointment.RecurrenceRule.Exceptions)
            {
                if (exception.Appointment == null)
                {
                    // Created on first use, so a series with no deletions gets no collection here.
                    Root.DeletedOcurrences ??= new SingleColumnLongCollection();
                    if (appointment.IsAllDayEvent)
                    {
                        Root.DeletedOcurrences.Add(exception.ExceptionDate.Ticks);
                    }
                    else
                    {   // convert to utc here to avoid creating a tick relevant to the local timezone of recurring appointments (RecurrenceIdTimeZoneId != null)
                        // this recurrenceId value should stay relevant regardless of the timezone in which it will be viewed in the future
                        Root.DeletedOcurrences.Add(exception.ExceptionDate.FromLocalToUtcTimeZone().Ticks);
                    }
                }
                else
                {
                    Root.OverridenRecurrenceIds ??= new SingleColumnLongCollection();
                    // The override reuses the series folder and week start, so it lands beside its
                    // master.
                    var occurrenceOverride =
                        new TelerikToEventAdapter(exception.Appointment as CalendarAppointment, appointment.FolderId!.Value, logger)
                        {
                            RecurrenceType = EventRecurrenceType.OccurrenceOverride, WeekStart = Root.WeekStart
                        };
                    // The UTC zone id marks the RecurrenceId as UTC. It is computed the same way
                    // as the deleted-occurrence ticks, so both identify an original occurrence
                    // alike.
                    occurrenceOverride.RecurrenceIdTimeZoneId = System.TimeZoneInfo.Utc.Id;
                    if (appointment.IsAllDayEvent)
                    {
                        occurrenceOverride.RecurrenceId = exception.ExceptionDate.Ticks;
                    }
                    else
                    {   // convert to utc here to avoid creating a tick relevant to the local timezone of recurring appointments (RecurrenceIdTimeZoneId != null)
                        // this recurrenceId value should stay relevant regardless of the timezone in which it will be viewed in the future
                        occurrenceOverride.RecurrenceId = exception.ExceptionDate.FromLocalToUtcTimeZone().Ticks;
                    }
                    // Listing the id on the root lets the master tell which generated occurrences
                    // are replaced by a child.
                    Root.OverridenRecurrenceIds.Add(occurrenceOverride.RecurrenceId);
                    changeExceptions.Add(occurrenceOverride);
                }
            }

            // Children are assigned here only for recurring roots; a root without a rule leaves
            // Children untouched.
            Children = changeExceptions;
        }
    }

    /// <summary>
    /// Copies event and recurrence metadata through the base helpers, which take the destination
    /// first, then copies the organizer address and display name.
    /// </summary>
    public override void CopyTo(CalendarEvent source, CalendarEvent destination)
    {
        CopyEventMetadata(destination, source);
        CopyRecurrenceMetadata(destination, source);
        destination.OrganizerAddress = source.OrganizerAddress;
        destination.OrganizerDisplayName = source.OrganizerDisplayName;
    }
}
