/*
 * Holds one recurrence rule as a record: start and end times with their zone ids, a frequency,
 * day, month-day, month and set-position filters, a week start, an interval, the Until and count
 * limits, and a list of deleted occurrences. The constructor and Deconstruct take the same
 * fourteen values in the same order, so a pattern can be built and taken apart again by position.
 * Apart from the constructor, values can be set only in an object initializer through the init
 * accessors.
 */
using System;
using System.Collections.Generic;

namespace OfficeSuite.Calendar.Domain
{
    public record RecurrencePattern
    {
        public DateTime StartDateTime {get;init;}
        public DateTime EndDateTime {get;init;}
        public string StartDateTimeZoneId {get;init;}  
        public string EndDateTimeZoneId {get;init;}
        public RecurrenceFrequency Frequency {get;init;}
        /// <summary>
        /// Each entry pairs a day with a signed offset; see WeekDay for how that pair is formed and
        /// printed.
        /// </summary>
        public ICollection<WeekDay> ByDay { get;init; }
        public DayOfWeek WeekStart {get;init;}
        public ICollection<int> ByMonthDay {get;init;}
        public ICollection<int> ByMonth {get;init;}
        public ICollection<int> BySetPos {get;init;}
        /// <summary>
        /// Stored as given; this type does not reject zero or negative values.
        /// </summary>
        public int RecurrenceInterval { get;init; }
        public long Until {get;init;}
        public int RecurrenceCount {get;init;}
        public ICollection<long> DeletedOccurrences {get;init;}
        /// <summary>
        /// Every argument is assigned without checks, so null collections are accepted. Collections
        /// are kept by reference, not copied, so later changes to a list passed in show through
        /// this record.
        /// </summary>
        public RecurrencePattern( DateTime StartDateTime,
                                DateTime EndDateTime,
                                string StartDateTimeZoneId,  
                                string EndDateTimeZoneId,
                                RecurrenceFrequency Frequency,
                                ICollection<WeekDay> ByDay,
                                DayOfWeek WeekStart,
                                ICollection<int> ByMonthDay,
                                ICollection<int> ByMonth,
                                ICollection<int> BySetPos,
                                int RecurrenceInterval,
                                long Until,
                                int RecurrenceCount,
                                ICollection<long> DeletedOccurrences
                                )
        {
            this.StartDateTime = StartDateTime;
            this.EndDateTime = EndDateTime;
            this.StartDateTimeZoneId = StartDateTimeZoneId;
            this.EndDateTimeZoneId = EndDateTimeZoneId;
            this.Frequency = Frequency;
            this.ByDay = ByDay;
            this.WeekStart = WeekStart;
            this.ByMonthDay = ByMonthDay;
            this.ByMonth = ByMonth;
            this.BySetPos = BySetPos;
            this.RecurrenceInterval = RecurrenceInterval;
            this.Until = Until;
            this.RecurrenceCount = RecurrenceCount;
            this.DeletedOccurrences = DeletedOccurrences;
        }

        /// <summary>
        /// Gives back the values in the constructor's order, which allows positional deconstruction
        /// into fourteen variables. Adding a property means updating both parameter lists at the
        /// same position, or the values will be matched to the wrong names.
        /// </summary>
        public void Deconstruct( out DateTime StartDateTime,
                                out DateTime EndDateTime,
                                out string StartDateTimeZoneId,
                                out string EndDateTimeZoneId,
                                out RecurrenceFrequency Frequency,
                                out ICollection<WeekDay> ByDay,
                                out DayOfWeek WeekStart,
                                out ICollection<int> ByMonthDay,
                                out ICollection<int> ByMonth,
                                out ICollection<int> BySetPos,
                                out int RecurrenceInterval,
                                out long Until,
                                out int RecurrenceCount,
                                out ICollection<long> DeletedOccurrences
                                )
        {
            StartDateTime = this.StartDateTime;
            EndDateTime = this.EndDateTime;
            StartDateTimeZoneId = this.StartDateTimeZoneId;
            EndDateTimeZoneId = this.EndDateTimeZoneId;
            Frequency = this.Frequency;
            ByDay = this.ByDay;
            WeekStart = this.WeekStart;
            ByMonthDay = this.ByMonthDay;
            ByMonth = this.ByMonth;
            BySetPos = this.BySetPos;
            RecurrenceInterval = this.RecurrenceInterval;
            Until = this.Until;
            RecurrenceCount = this.RecurrenceCount;
            DeletedOccurrences = this.DeletedOccurrences;
        }
    }
}
