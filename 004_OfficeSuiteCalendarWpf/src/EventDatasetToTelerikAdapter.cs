/*
 * Turns an EventDataset, a root event plus its child events, into Telerik appointment data. The
 * base adapter takes the root's dates and time zones, and this class adds a RecurrenceRule only
 * when the root's RecurrenceType is RRule. The pattern is filled from the root's stored fields,
 * and missing weekly, monthly and yearly parts are taken from StartDate. Deleted occurrence ticks
 * become plain exceptions, and each child event becomes an exception that carries an appointment
 * made by the injected factory.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Telerik.Windows.Controls.ScheduleView;
using OfficeSuite.Calendar.Domain;
using OfficeSuite.Calendar.Storage.Data;
using OfficeSuite.Calendar.Storage.Entities;
using OfficeSuite.Storage.Collections;
using OfficeSuite.Calendar.Wpf.ServiceInterfaces;

namespace OfficeSuite.Calendar.Wpf
{
    public class EventDatasetToTelerikAdapter : EventToTelerikAdapter
    {
        private readonly IAppointmentOccurrenceFactory occurrenceFactory;
        private readonly EventDataset dataset;

        /// <summary>
        /// The base constructor runs first with dataset.Root, so StartDate and IanaStartTimeZone
        /// already hold the root's values when the pattern and the weekday mask are built.
        /// </summary>
        public EventDatasetToTelerikAdapter(EventDataset dataset, IAppointmentOccurrenceFactory occurrenceFactory) : base(dataset.Root)
        {
            this.dataset = dataset;
            this.occurrenceFactory = occurrenceFactory;
        }

        /// <summary>
        /// Nothing is cached: every read builds a new rule and exception list and asks the factory
        /// again for each child's appointment. The result is null when the root's recurrence type
        /// is not RRule.
        /// </summary>
        public override IRecurrenceRule RecurenceRule => GetRecurrenceRule();

        private IRecurrenceRule GetRecurrenceRule()
        {
            RecurrenceRule recurrenceRule = null;

            if (dataset.Root.RecurrenceType == EventRecurrenceType.RRule)
            {
                recurrenceRule = new RecurrenceRule(GetRecurrencePattern());

                recurrenceRule.Exceptions.AddRange(GetExceptionOccurrences());
            }

            return recurrenceRule;
        }

        private List<IExceptionOccurrence> GetExceptionOccurrences()
        {
            var exceptionOccurrences = new List<IExceptionOccurrence>();

            // A null collection yields no deleted exceptions, while a stored object of another
            // type makes the cast throw InvalidCastException.
            var deletedOcurrences = (SingleColumnLongCollection) dataset.Root.DeletedOcurrences;
            if (deletedOcurrences != null && deletedOcurrences.Any())
            {
                // Each value is a tick count. With a start zone id the ticks are read as UTC and
                // converted to local time, as the base adapter does for StartDate; without one the
                // event is floating and the ticks are used as they are, with Unspecified kind.
                exceptionOccurrences.AddRange(deletedOcurrences.Select(period =>
                    new ExceptionOccurrence
                    {
                        ExceptionDate = 
                            dataset.Root.StartDateTimeZoneId != null ? 
                            new DateTime(period, DateTimeKind.Utc).FromUtcToLocalTimeZone() : 
                            new DateTime(period)
                    }));
            }

            // This collection is only tested for content: when it holds any value, every child in
            // dataset.Children becomes an exception, whatever ids the collection holds.
            var overridenRecurrenceIds = (SingleColumnLongCollection)dataset.Root.OverridenRecurrenceIds;
            if (overridenRecurrenceIds != null && overridenRecurrenceIds.Any())
            {
                // IanaStartTimeZone was copied from the root's StartDateTimeZoneId by the base
                // constructor, so this makes the same UTC-or-floating choice as the deleted dates
                // above, here on each child's RecurrenceId ticks.
                exceptionOccurrences.AddRange(dataset.Children.Select(child =>
                    new ExceptionOccurrence
                    {
                        ExceptionDate = 
                            IanaStartTimeZone == null ? 
                            new DateTime(child.RecurrenceId) : 
                            new DateTime(child.RecurrenceId, DateTimeKind.Utc).FromUtcToLocalTimeZone(),
                      
                        Appointment = occurrenceFactory.CreateOverriddenOccurrence(child, this),
                    }));
            }

            return exceptionOccurrences;
        }

        private int[] GetHoursOfDay()
        {
            // A missing or empty ByHour gives null rather than an empty array; ByMinute below
            // works the same way.
            var byHour = (SingleColumnIntCollection)dataset.Root.ByHour;
            if (byHour == null || !byHour.Any())
                return null;
            return byHour.ToArray();
        }

        private int[] GetMinutesOfHour()
        {
            var byMinute = (SingleColumnIntCollection)dataset.Root.ByMinute;
            if (byMinute == null || !byMinute.Any())
                return null;
            return byMinute.ToArray();
        }

        private int? GetMonthOfYear()
        {
            var byMonth = (SingleColumnIntCollection)dataset.Root.ByMonth;
            if (byMonth == null || !byMonth.Any())
                return null;
            // Only a single value in range is used; the first stored month that passes the
            // filter is taken, and null is returned if none does.
            var months = byMonth.Where(m => m > 0 && m <= 12).ToArray();
            // For example, a stored {13, 4, 9} filters to {4, 9} and gives 4, while a stored {0,
            // 13} gives null.
            if (months.Length == 0)
                return null;
            return months[0];
        }

        private Telerik.Windows.Controls.ScheduleView.RecurrenceFrequency GetRecurrenceFrequency()
        {
            // Maps the domain enum onto Telerik's one to one; any unlisted value throws
            // ArgumentOutOfRangeException with parameter name Frequency, since nameof keeps only
            // the last identifier.
            switch (dataset.Root.Frequency)
            {
                case OfficeSuite.Calendar.Domain.RecurrenceFrequency.None:
                    return Telerik.Windows.Controls.ScheduleView.RecurrenceFrequency.None;
                case OfficeSuite.Calendar.Domain.RecurrenceFrequency.Secondly:
                    return Telerik.Windows.Controls.ScheduleView.RecurrenceFrequency.Secondly;
                case OfficeSuite.Calendar.Domain.RecurrenceFrequency.Minutely:
                    return Telerik.Windows.Controls.ScheduleView.RecurrenceFrequency.Minutely;
                case OfficeSuite.Calendar.Domain.RecurrenceFrequency.Hourly:
                    return Telerik.Windows.Controls.ScheduleView.RecurrenceFrequency.Hourly;
                case OfficeSuite.Calendar.Domain.RecurrenceFrequency.Daily:
                    return Telerik.Windows.Controls.ScheduleView.RecurrenceFrequency.Daily;
                case OfficeSuite.Calendar.Domain.RecurrenceFrequency.Weekly:
                    return Telerik.Windows.Controls.ScheduleView.RecurrenceFrequency.Weekly;
                case OfficeSuite.Calendar.Domain.RecurrenceFrequency.Monthly:
                    return Telerik.Windows.Controls.ScheduleView.RecurrenceFrequency.Monthly;
                case OfficeSuite.Calendar.Domain.RecurrenceFrequency.Yearly:
                    return Telerik.Windows.Controls.ScheduleView.RecurrenceFrequency.Yearly;
                default:
                    throw new ArgumentOutOfRangeException(nameof(dataset.Root.Frequency), dataset.Root.Frequency, null);
            }
        }

        private RecurrencePattern GetRecurrencePattern()
        {
            var recurrencePattern = new RecurrencePattern
            {
                FirstDayOfWeek = dataset.Root.WeekStart,

                Interval = dataset.Root.RecurrenceInterval,

                Frequency = GetRecurrenceFrequency(),

                MaxOccurrences = dataset?.Root?.GetMaxOccurrences(),

                RecursUntil = dataset?.Root?.GetRecursUntil(),

                DayOrdinal = dataset?.Root?.GetDayOrdinal(),

                MonthOfYear = GetMonthOfYear(),

                DaysOfMonth = dataset?.Root?.GetDaysOfMonth(),

                HoursOfDay = GetHoursOfDay(),

                MinutesOfHour = GetMinutesOfHour(),

                DaysOfWeekMask = dataset.Root.GetDaysOfWeekMask(this.StartDate),
            };

            // patch Telerik bogus calculations
            var pattern = recurrencePattern;

            // A weekly rule with no weekdays gets StartDate's weekday, so a Wednesday start recurs
            // on Wednesdays.
            if (pattern.Frequency == Telerik.Windows.Controls.ScheduleView.RecurrenceFrequency.Weekly && pattern.DaysOfWeekMask == RecurrenceDays.None)
            {
                pattern.DaysOfWeekMask = this.StartDate.DayOfWeek.ToRecurrenceDays();
            }

            // A monthly rule with neither a day ordinal nor any day of the month falls back to
            // StartDate's day, for example day 15 for a start on the 15th.
            if (pattern.Frequency == Telerik.Windows.Controls.ScheduleView.RecurrenceFrequency.Monthly 
                && pattern.DayOrdinal == null
                && (pattern.DaysOfMonth == null || !pattern.DaysOfMonth.Any()))
            {
                pattern.DaysOfMonth = new int[] { StartDate.Day };
            }
            
            // Only a yearly rule without a month is changed. It takes StartDate's month, and if it
            // also has no weekdays and no days of the month it takes StartDate's day too, so a
            // start on day 14 of month 3 yields MonthOfYear 3 and DaysOfMonth {14}. A yearly rule
            // that already has a month is left as built.
            if (pattern.Frequency == Telerik.Windows.Controls.ScheduleView.RecurrenceFrequency.Yearly)
            {
                if (pattern.MonthOfYear == null)
                {
                    pattern.MonthOfYear = StartDate.Month;
                    if (pattern.DaysOfWeekMask == RecurrenceDays.None &&
                        (pattern.DaysOfMonth == null || !pattern.DaysOfMonth.Any()))
                    {
                        pattern.DaysOfMonth = new int[] { StartDate.Day };
                    }
                }
                
            }

            return pattern;
        }
    }
}
