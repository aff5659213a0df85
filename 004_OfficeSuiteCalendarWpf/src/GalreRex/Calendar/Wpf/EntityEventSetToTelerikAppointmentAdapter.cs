using GalreRex.Calendar.Domain;
using GalreRex.Calendar.Storage.Data;
using GalreRex.Calendar.Storage.Entities;
using GalreRex.Calendar.Wpf.ViewModels;
using GalreRex.Organizer.Common.Constants;
using GalreRex.Storage.Collections;
using GalreRex.Storage.Entities;
using System;
using System.Collections.Generic;
using System.Linq;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.ScheduleView;
using RecurrenceFrequency = Telerik.Windows.Controls.ScheduleView.RecurrenceFrequency;

namespace GalreRex.Calendar.Wpf
{
    /// <summary>
    /// Presents a stored recurring event set as one schedule view appointment. The root event
    /// supplies the base appointment, and the children supply the changed occurrences.
    /// </summary>
    public class EntityEventSetToTelerikAppointmentAdapter : EntityEventToTelerikAppointmentAdapter
    {
        #region Fields

        private readonly EventDataset dataSet;
        private readonly string color;

        #endregion

        #region Constructors

        /// <summary>
        /// The color given here is also passed to the appointment built for each changed
        /// occurrence.
        /// </summary>
        public EntityEventSetToTelerikAppointmentAdapter(EventDataset dataSet, string color) : base(dataSet.Root)
        {
            this.dataSet = dataSet;
            this.color = color;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets the rule used to create appointment instances representing the occurrences of the recurring appointment this instance represents.
        /// </summary>
        public override IRecurrenceRule RecurenceRule => GetRecurrenceRule();

        #endregion

        #region Private Functions

        private IRecurrenceRule GetRecurrenceRule()
        {
            RecurrenceRule rule = null;

            // Any other recurrence type returns a null rule, so the appointment is shown as a
            // single occurrence.
            if (dataSet.Root.RecurrenceType == EventRecurrenceType.Recurring)
            {
                rule = new RecurrenceRule(GetRecurrencePattern());

                rule.Exceptions.AddRange(GetExceptionOccurrences());
            }

            return rule;
        }

        /// <summary>
        /// Gets the occurrence number in the month for BYDAY parameter
        /// </summary>
        private int? GetDayOrdinal()
        {
            if (dataSet.Root?.ByDay?.Any() != true)
            {
                return null;
            }
            // More than one distinct in-range offset makes SingleOrDefault throw
            // InvalidOperationException. This means all BYDAY entries must share one ordinal.
            var offset = dataSet.Root.ByDay
                .Where(d => d.Offset <= 366 && d.Offset >= -366)
                .Select(d => d.Offset)
                .Distinct()
                .SingleOrDefault();

            return offset;
        }

        /// <summary>
        /// Gets the days of the month for BYMONTHDAY parameter.
        /// </summary>
        private int[] GetDaysOfMonth()
        {
            if (dataSet.Root?.ByMonthDay?.Any() != true)
            {
                return null;
            }

            return dataSet.Root.ByMonthDay.ToArray();
        }

        /// <summary>
        /// Gets the days of the week for BYDAY parameter
        /// </summary>
        private RecurrenceDays GetDaysOfWeekMask()
        {
            // Daily rules always use every weekday, even when BYDAY is set.
            if (dataSet.Root.Frequency == GalreRex.Calendar.Domain.RecurrenceFrequency.Daily)
            {
                return RecurrenceDays.EveryDay;
            }
            // This is true only when ByDay is null. An empty ByDay falls through, adds nothing,
            // and also ends as None.
            if (dataSet.Root.ByDay?.Any() == null)
            {
                return RecurrenceDays.None;
            }
            // This is the whole-day difference between StartDate and the root start converted from
            // UTC into its start time zone. Each BYDAY weekday is shifted by it. For example, a
            // Monday rule that starts at 23:00 Monday in its own zone, with StartDate on Tuesday,
            // gives 1, so Monday becomes Tuesday.
            int weekDayTimeZoneOffset = (StartDate.Date - dataSet.Root.StartDateTime.FromUtc(dataSet.Root.StartDateTimeZoneId).Date).Days;

            RecurrenceDays daysOfWeekMask = RecurrenceDays.None;

            var days = dataSet.Root.ByDay?
                .Select(d => d.DayOfWeek.AddOffset(weekDayTimeZoneOffset));

            foreach (var day in days)
            {
                switch (day)
                {
                    case DayOfWeek.Sunday:
                        daysOfWeekMask |= RecurrenceDays.Sunday;
                        break;
                    case DayOfWeek.Monday:
                        daysOfWeekMask |= RecurrenceDays.Monday;
                        break;
                    case DayOfWeek.Tuesday:
                        daysOfWeekMask |= RecurrenceDays.Tuesday;
                        break;
                    case DayOfWeek.Wednesday:
                        daysOfWeekMask |= RecurrenceDays.Wednesday;
                        break;
                    case DayOfWeek.Thursday:
                        daysOfWeekMask |= RecurrenceDays.Thursday;
                        break;
                    case DayOfWeek.Friday:
                        daysOfWeekMask |= RecurrenceDays.Friday;
                        break;
                    case DayOfWeek.Saturday:
                        daysOfWeekMask |= RecurrenceDays.Saturday;
                        break;
                    default:
                        // Reached only for a value outside the defined DayOfWeek members.
                        throw new ArgumentOutOfRangeException();
                }
            }            

            return daysOfWeekMask;
        }

        /// <summary>
        /// Gets a collection of exceptions that occur in the recurring appointment pattern. The date contained in each
        /// exception is the date the normal occurence excluded for the current recurring appointment.
        /// </summary>
        /// <returns>Collection of exceptions.</returns>
        private List<IExceptionOccurrence> GetExceptionOccurrences()
        {
            var exceptions = new List<IExceptionOccurrence>();
            if (dataSet.Root.DeletedOcurrences?.Any() == true)
            {
                // Deleted occurrences are UTC ticks. They are converted into the start time zone
                // when one is set, and used unconverted otherwise.
                exceptions.AddRange(dataSet.Root.DeletedOcurrences.Select(period =>
                    new ExceptionOccurrence
                    {
                        ExceptionDate = dataSet.Root.StartDateTimeZoneId != null ? new DateTime(period).FromUtc(dataSet.Root.StartDateTimeZoneId) : new DateTime(period)
                    }));
            }
            // The id list only decides whether overrides exist. Every child becomes an exception
            // that carries its own appointment, dated by its RecurrenceId.
            if (dataSet.Root.OverridenRecurrenceIds?.Any() == true)
            {
                exceptions.AddRange(dataSet.Children
                    .Select(child => new ExceptionOccurrence
                    {
                        ExceptionDate = IanaStartTimeZone == null ? new DateTime(child.RecurrenceId) : new DateTime(child.RecurrenceId).FromUtcToLocalTimeZone(),
                        Appointment = new CalendarAppointment(new EntityEventToTelerikAppointmentAdapter(child,this), color)
                    }));
            }
            return exceptions;
        }

        /// <summary>
        /// Gets the day of the week considered to be the first day of the work week.
        /// </summary>
        private DayOfWeek GetFirstDayOfWeek()
        {
            return dataSet.Root.WeekStart;
        }

        /// <summary>
        /// Gets the hour of the day for the BYHOUR parameter.
        /// </summary>
        private int[] GetHoursOfDay()
        {
            if (dataSet.Root?.ByHour?.Any() != true)
            {
                return null;
            }

            return dataSet.Root.ByHour.ToArray();
        }

        /// <summary>
        /// Gets the numeric step value between each recurrence of a recurring appointment.
        /// </summary>
        private int GetInterval()
        {
            return dataSet.Root.RecurrenceInterval;
        }

        /// <summary>
        /// Gets the maximum number of occurrences to which a recurring appointment can extend.
        /// </summary>
        private int? GetMaxOccurrences()
        {
            // A count of zero or less means the occurrence count is not limited.
            if (dataSet.Root == null || dataSet.Root.RecurrenceCount <= 0)
            {
                return null;
            }

            return dataSet.Root.RecurrenceCount;
        }

        /// <summary>
        /// Gets the minute of the hour for BYMINUTE parameter.
        /// </summary>
        private int[] GetMinutesOfHour()
        {
            if (dataSet.Root.ByMinute?.Any() != true)
            {
                return null;
            }

            return dataSet.Root.ByMinute.ToArray();
        }


        /// <summary>
        /// Gets the month of the year for RRULE month.
        /// </summary>
        private int? GetMonthOfYear()
        {
            if (dataSet.Root.ByMonth?.Any() != true)
            {
                return null;
            }

            var selectedMonth = dataSet.Root.ByMonth?.FirstOrDefault(m => m > 0 && m <= 12);            

            return selectedMonth;
        }

        /// <summary>
        /// Gets the frequency in time units or units of work at which the recurring appointment repeats.
        /// </summary>
        private RecurrenceFrequency GetRecurrenceFrequency()
        {
            switch (dataSet.Root.Frequency)
            {
                case GalreRex.Calendar.Domain.RecurrenceFrequency.Minute:
                    return RecurrenceFrequency.Minutely;
                case GalreRex.Calendar.Domain.RecurrenceFrequency.Hourly:
                    return RecurrenceFrequency.Hourly;
                case GalreRex.Calendar.Domain.RecurrenceFrequency.Secondly:
                    return RecurrenceFrequency.Secondly;
                case GalreRex.Calendar.Domain.RecurrenceFrequency.Daily:
                    return RecurrenceFrequency.Daily;
                case GalreRex.Calendar.Domain.RecurrenceFrequency.Weekly:
                    return RecurrenceFrequency.Weekly;
                case GalreRex.Calendar.Domain.RecurrenceFrequency.Monthly:
                    return RecurrenceFrequency.Monthly;
                case GalreRex.Calendar.Domain.RecurrenceFrequency.Yearly:
                    return RecurrenceFrequency.Yearly;
                case GalreRex.Calendar.Domain.RecurrenceFrequency.None:
                    return RecurrenceFrequency.None;
                default:
                    throw new ArgumentOutOfRangeException(nameof(dataSet.Root.Frequency), dataSet.Root.Frequency, null);
            }
        }

        /// <summary>
        /// Gets the definition of the recurring appointment pattern to which this instance applies.
        /// </summary>
        private RecurrencePattern GetRecurrencePattern()
        {
            var pattern = new RecurrencePattern
            {
                FirstDayOfWeek = dataSet.Root.WeekStart,
                Interval = dataSet.Root.RecurrenceInterval,
                Frequency = GetRecurrenceFrequency(),
                MaxOccurrences = GetMaxOccurrences(),
                RecursUntil = GetRecursUntil(),
                DayOrdinal = GetDayOrdinal(),
                MonthOfYear = GetMonthOfYear(),
                DaysOfMonth = GetDaysOfMonth(),
                HoursOfDay = GetHoursOfDay(),
                MinutesOfHour = GetMinutesOfHour(),
                DaysOfWeekMask = GetDaysOfWeekMask()
            };

            // A yearly rule without BYMONTH takes its month from StartDate. When there is no
            // weekday mask, it also takes its day from StartDate, unless DaysOfMonth is already
            // set. For example, a start on 14 March gives month 3 and day 14.
            if (pattern.Frequency == RecurrenceFrequency.Yearly)
            {
                if (!pattern.MonthOfYear.HasValue)
                {
                    var startDate = StartDate;
                    pattern.MonthOfYear = startDate.Month;
                    if (pattern.DaysOfWeekMask == RecurrenceDays.None)
                    {
                        pattern.DaysOfMonth = pattern.DaysOfMonth ?? new[] { startDate.Day };
                    }
                }
            }

            return pattern;
        }

        /// <summary>
        /// Gets the date until which the recurring appointment pattern repeats.
        /// </summary>
        private DateTime? GetRecursUntil()
        {
            var until = (DateTime?)null;

            // An Until of 0 means the rule has no end date. Otherwise the stored UTC value is
            // converted into the start time zone when one is set.
            if (dataSet != null && dataSet.Root.Until != 0)
            {
                until = dataSet.Root.StartDateTimeZoneId != null ? dataSet.Root.UntilDateTime.FromUtc(dataSet.Root.StartDateTimeZoneId) : dataSet.Root.UntilDateTime;
            }

            return until;
        }
        #endregion
    }
}
