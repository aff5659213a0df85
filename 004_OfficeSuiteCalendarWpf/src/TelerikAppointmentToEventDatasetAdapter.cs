/*
 * Turns a ScheduleView CalendarAppointment into an EventDataset made of a root event entity plus
 * child events for modified occurrences. The constructor calls UpdateFrom once; UpdateFrom first
 * builds Root through TelerikAppointmentToEntityEventAdapter, then copies the recurrence pattern
 * onto it, and the two helpers read and write Root, so Root must exist before they run. Deleted
 * dates and overridden occurrence ids are stored as tick counts, passed through
 * FromLocalToUtcTimeZone for timed events and taken as they are for all-day events. CopyTo hands
 * copying to two base-class helpers.
 */
using OfficeSuite.Calendar.Domain;
using OfficeSuite.Calendar.Storage.Collections;
using OfficeSuite.Calendar.Storage.Data;
using OfficeSuite.Calendar.Storage.Entities;
using OfficeSuite.Calendar.Wpf.ViewModels;
using Telerik.Windows.Controls.ScheduleView;
using System;
using System.Linq;
using System.Collections.Generic;
using OfficeSuite.Storage.Collections;

namespace OfficeSuite.Calendar.Wpf
{
    /// <summary>
    /// All state is built in the constructor; nothing here re-reads the appointment later.
    /// </summary>
    internal class TelerikAppointmentToEventDatasetAdapter : EventDataset
    {
        /// <summary>
        /// UpdateFrom reads appointment.FolderId.Value, so the appointment needs a folder id before
        /// it is wrapped.
        /// </summary>
        public TelerikAppointmentToEventDatasetAdapter(CalendarAppointment appointment)
        {
            UpdateFrom(appointment);
        }

        /// <summary>
        /// Maps each ScheduleView frequency to the domain value of the same name; any value outside
        /// the listed cases throws ArgumentOutOfRangeException carrying the unmapped frequency.
        /// </summary>
        private OfficeSuite.Calendar.Domain.RecurrenceFrequency GetRecurrenceFrequency(RecurrencePattern pattern)
        {
            switch (pattern.Frequency)
            {
                case Telerik.Windows.Controls.ScheduleView.RecurrenceFrequency.None:
                    return OfficeSuite.Calendar.Domain.RecurrenceFrequency.None;
                case Telerik.Windows.Controls.ScheduleView.RecurrenceFrequency.Secondly:
                    return OfficeSuite.Calendar.Domain.RecurrenceFrequency.Secondly;
                case Telerik.Windows.Controls.ScheduleView.RecurrenceFrequency.Minutely:
                    return OfficeSuite.Calendar.Domain.RecurrenceFrequency.Minutely;
                case Telerik.Windows.Controls.ScheduleView.RecurrenceFrequency.Hourly:
                    return OfficeSuite.Calendar.Domain.RecurrenceFrequency.Hourly;
                case Telerik.Windows.Controls.ScheduleView.RecurrenceFrequency.Daily:
                    return OfficeSuite.Calendar.Domain.RecurrenceFrequency.Daily;
                case Telerik.Windows.Controls.ScheduleView.RecurrenceFrequency.Weekly:
                    return OfficeSuite.Calendar.Domain.RecurrenceFrequency.Weekly;
                case Telerik.Windows.Controls.ScheduleView.RecurrenceFrequency.Monthly:
                    return OfficeSuite.Calendar.Domain.RecurrenceFrequency.Monthly;
                case Telerik.Windows.Controls.ScheduleView.RecurrenceFrequency.Yearly:
                    return OfficeSuite.Calendar.Domain.RecurrenceFrequency.Yearly;
                default:
                    throw new ArgumentOutOfRangeException(nameof(RecurrencePattern.Frequency), pattern.Frequency, null);
            }
        }

        /// <summary>
        /// Expands the flag mask into one ByDay entry per single weekday, each carrying the ordinal
        /// and shifted through AddOffset by the day gap between the stored start and the
        /// appointment start.
        /// </summary>
        private void SetDaysOfWeekMask(RecurrenceDays recurrenceDays, int? dayOrdinal, DateTime startTime)
        {
            // An empty mask leaves ByDay null, so no day rule is written at all.
            if (recurrenceDays == RecurrenceDays.None)
            {
                Root.ByDay = null;
                return;
            }

            // A fresh collection replaces any earlier ByDay, so repeated calls do not pile up
            // entries.
            Root.ByDay = new SingleDayOfWeekCollection();

            // Example: Root's start, shown in its own zone, falls on the 5th while the appointment
            // start falls on the 4th, giving dayOffset 1; equal dates give 0.
            var dayOffset = (Root.StartDateTime.FromUtc(Root.StartDateTimeZoneId).Date - startTime.Date).Days;

            // Every enum value is visited, composites included. HasFlag(None) is true for any mask
            // because None is zero, so None must be skipped here, and the composites are skipped
            // so each day is added only once.
            foreach (var day in Enum.GetValues(typeof(RecurrenceDays)))
            {
                // (a) I've included None here, otherwise it gets picked up as a recurrence and breaks the ical scheduling call
                // (b) I've removed values so that the count of days calc works properly
                switch ((RecurrenceDays)day)
                {
                    case RecurrenceDays.None:
                        break;

                    case RecurrenceDays.WeekDays:
                        break;

                    case RecurrenceDays.WeekendDays:
                        break;

                    case RecurrenceDays.EveryDay:
                        break;

                    default:
                        // A composite mask such as WeekDays still yields its days, because each
                        // single-day value it contains passes this HasFlag test on its own turn.
                        if (recurrenceDays.HasFlag((RecurrenceDays)day))
                        {
                            switch ((RecurrenceDays)day)
                            {
                                case RecurrenceDays.Sunday:
                                    // With no ordinal, WeekDay receives Int32.MinValue rather than
                                    // null.
                                    Root.ByDay.Add(new WeekDay(DayOfWeek.Sunday.AddOffset(dayOffset), dayOrdinal ?? Int32.MinValue));
                                    break;

                                case RecurrenceDays.Monday:
                                    Root.ByDay.Add(new WeekDay(DayOfWeek.Monday.AddOffset(dayOffset), dayOrdinal ?? Int32.MinValue));
                                    break;

                                case RecurrenceDays.Tuesday:
                                    Root.ByDay.Add(new WeekDay(DayOfWeek.Tuesday.AddOffset(dayOffset), dayOrdinal ?? Int32.MinValue));
                                    break;

                                case RecurrenceDays.Wednesday:
                                    Root.ByDay.Add(new WeekDay(DayOfWeek.Wednesday.AddOffset(dayOffset), dayOrdinal ?? Int32.MinValue));
                                    break;

                                case RecurrenceDays.Thursday:
                                    Root.ByDay.Add(new WeekDay(DayOfWeek.Thursday.AddOffset(dayOffset), dayOrdinal ?? Int32.MinValue));
                                    break;

                                case RecurrenceDays.Friday:
                                    Root.ByDay.Add(new WeekDay(DayOfWeek.Friday.AddOffset(dayOffset), dayOrdinal ?? Int32.MinValue));
                                    break;

                                case RecurrenceDays.Saturday:
                                    Root.ByDay.Add(new WeekDay(DayOfWeek.Saturday.AddOffset(dayOffset), dayOrdinal ?? Int32.MinValue));
                                    break;

                                default:
                                    // Reached only by a single non-composite flag outside the
                                    // seven days.
                                    throw new ArgumentOutOfRangeException();
                            }
                        }

                        break;
                }
            }
        }

        private void UpdateFrom(CalendarAppointment appointment)
        {
            // Root is created before anything else, because every later step writes onto it and
            // SetDaysOfWeekMask reads its start time and zone.
            Root = new TelerikAppointmentToEntityEventAdapter(appointment, appointment.FolderId.Value);

            // Without a rule, Root stays a plain event and Children is not set.
            if (appointment.RecurrenceRule != null)
            {
                Root.RecurrenceType = EventRecurrenceType.Recurrence;
                Root.WeekStart = appointment.RecurrenceRule.Pattern.FirstDayOfWeek;
                Root.RecurrenceInterval = appointment.RecurrenceRule.Pattern.Interval;

                Root.Frequency = GetRecurrenceFrequency(appointment.RecurrenceRule.Pattern);
                SetDaysOfWeekMask(appointment.RecurrenceRule.Pattern.DaysOfWeekMask,
                    appointment.RecurrenceRule.Pattern.DayOrdinal,
                    appointment.Start);
                // A missing count is stored as 0, and a missing end date as 0 ticks; a set end
                // date becomes UTC ticks via ToUniversalTime.
                Root.RecurrenceCount = appointment.RecurrenceRule.Pattern.MaxOccurrences ?? 0;
                Root.Until = appointment.RecurrenceRule.Pattern.RecursUntil?.ToUniversalTime().Ticks ?? 0;

                if (appointment.RecurrenceRule.Pattern.MonthOfYear != null)
                {
                    // Only one month is carried, so ByMonth holds at most one value.
                    Root.ByMonth = new SingleColumnIntCollection { appointment.RecurrenceRule.Pattern.MonthOfYear.Value };
                }

                // The ?.Any() == true test skips both a null list and an empty one, leaving
                // ByMonthDay unset rather than empty; the hour and minute blocks below follow the
                // same rule.
                if (appointment.RecurrenceRule.Pattern.DaysOfMonth?.Any() == true)
                {
                    Root.ByMonthDay = new SingleColumnIntCollection();
                    Root.ByMonthDay.AddRange(appointment.RecurrenceRule.Pattern.DaysOfMonth);
                }

                if (appointment.RecurrenceRule.Pattern.HoursOfDay?.Any() == true)
                {
                    Root.ByHour = new SingleColumnIntCollection();
                    Root.ByHour.AddRange(appointment.RecurrenceRule.Pattern.HoursOfDay);
                }

                if (appointment.RecurrenceRule.Pattern.MinutesOfHour?.Any() == true)
                {
                    Root.ByMinute = new SingleColumnIntCollection();
                    Root.ByMinute.AddRange(appointment.RecurrenceRule.Pattern.MinutesOfHour);
                }

                var children = new List<CalendarEvent>();

                // Each exception is either a removed date, with no appointment, or a changed
                // occurrence, with its own appointment.
                foreach (var exception in appointment.RecurrenceRule.Exceptions)
                {
                    // This is a date that is excluded from the recurrence
                    if (exception.Appointment == null)
                    {
                        // Created only when first needed, so events with no removed dates keep the
                        // collection null.
                        if (Root.DeletedOcurrences == null)
                        {
                            Root.DeletedOcurrences = new SingleColumnLongCollection();
                        }

                        // All-day dates keep their raw ticks; timed dates go through the
                        // local-to-UTC conversion first.
                        if (appointment.IsAllDayEvent)
                        {
                            Root.DeletedOcurrences.Add(exception.ExceptionDate.Ticks);
                        }
                        else
                        {
                            Root.DeletedOcurrences.Add(exception.ExceptionDate.FromLocalToUtcTimeZone().Ticks);
                        }
                    }
                    else // This is a date that exists as a modified occurrence
                    {
                        if (Root.OverridenRecurrenceIds == null)
                        {
                            Root.OverridenRecurrenceIds = new SingleColumnLongCollection();
                        }

                        // Fetch the recurrence id
                        var eventAdapter = new TelerikAppointmentToEntityEventAdapter(exception.Appointment as CalendarAppointment, appointment.FolderId.Value)
                        {
                            // Don't set the recurrence id timezone to that of the event. It'll be off.
                            RecurrenceIdTimeZoneId = null
                        };

                        // The all-day check uses the occurrence's own appointment, not the
                        // parent's.
                        if (((AppointmentBase)exception.Appointment).IsAllDayEvent)
                        {
                            eventAdapter.RecurrenceId = exception.ExceptionDate.Ticks;
                        }
                        else
                        {
                            eventAdapter.RecurrenceId = exception.ExceptionDate.FromLocalToUtcTimeZone().Ticks;
                        }
                        // The parent records exactly the tick value given to the child's
                        // RecurrenceId, so each overridden id lines up with one child event.
                        Root.OverridenRecurrenceIds.Add(eventAdapter.RecurrenceId);

                        children.Add(eventAdapter);
                    }
                }

                // Children holds only the changed occurrences; removed dates live solely in
                // DeletedOcurrences.
                Children = children;
            }
        }

        /// <summary>
        /// Copies event metadata first and recurrence metadata second, passing destination as the
        /// first argument to both helpers.
        /// </summary>
        public override void CopyTo(CalendarEvent source, CalendarEvent destination)
        {
            CopyEventMetadata(destination, source);
            CopyRecurrenceMetadata(destination, source);
        }
    }
}
