using OfficeSuite.Organizer.Common.Enums;
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace OfficeSuite.Organizer.Core.Interfaces
{
    /// <summary>
    /// Represents a calendar event.
    /// </summary>
    public interface ICalendarEvent
    {
        /// <summary>
        /// Local id of the event, the same value used by the invitation methods that take an
        /// eventId.
        /// </summary>
        ulong Id { get; }

        /// <summary>
        /// Attendees of the event.
        /// </summary>
        IEnumerable<IAttendee> Attendees { get; }

        IOrganizer Organizer { get; }

        string Location { get; }

        /// <summary>
        /// There are three start variants: a local time, a UTC time, and one as stored. Each can be
        /// null.
        /// </summary>
        DateTime? DtStartLocal { get; }

        DateTime? DtStartUtc { get; }

        DateTime? DtStart { get; }

        /// <summary>
        /// Time zone identifier for the start time.
        /// </summary>
        string StartTimeZone { get; }

        /// <summary>
        /// There are three end variants that mirror the start ones. Each can be null.
        /// </summary>
        DateTime? DtEndLocal { get; }

        DateTime? DtEndUtc { get; }

        DateTime? DtEnd { get; }

        string EndTimeZone { get; }

        /// <summary>
        /// UTC stamp of the event, which can be null.
        /// </summary>
        DateTime? DtStampUtc { get; }

        string Summary { get; }

        string Description { get; }

        bool IsAllDay { get; }

        /// <summary>
        /// Recurrence kind of the event.
        /// </summary>
        RecurrenceType RecurrenceType { get; }

        /// <summary>
        /// Returns the recurrence id of an occurrence. It is a long, like the recurrenceId that the
        /// invitation methods take.
        /// </summary>
        long GetRecurrenceId();

        /// <summary>
        /// Gets the sequence number of a calendar event. Optional.
        /// If present the sequence number is incremented by one each time the organizer 
        /// revises the calendar event.
        /// </summary>
        /// <returns>
        /// Sequence number of the calendar event or zero if not present.
        /// </returns>
        int Sequence { get; }

        /// <summary>
        /// Unique identifier of the event.
        /// </summary>
        string Uid { get; }

        string Status { get; }

        /// <summary>
        /// Gets the local time when this meeting was last modified.
        /// </summary>
        DateTime LastModifiedLocal { get; }

        /// <summary>
        /// Indicates whether the event recurs.
        /// </summary>
        bool IsRecurring { get; }

        /// <summary>
        /// Gets or sets the comments.
        /// </summary>
        IList<string> Comments { get; set; }

        /// <summary>
        /// Indicates whether start and end fall on different dates.
        /// </summary>
        bool DifferentStartEndDates { get; }

        /// <summary>
        /// Indicates whether start and end use different time zones.
        /// </summary>
        bool DifferentStartEndTimeZones { get; }

        /// <summary>
        /// Gets the frequency.
        /// </summary>
        int Interval { get; }

        /// <summary>
        /// Gets the specific months of the year when this event should recur.
        /// </summary>
        List<int> ByMonth { get; }

        /// <summary>
        /// Gets the specific days of the month when this event should recur.
        /// </summary>
        List<int> ByMonthDay { get; }

        /// <summary>
        /// Gets the specific weeks of the year when this event should recur.
        /// </summary>
        List<int> ByWeekNo { get; }

        /// <summary>
        /// Gets the specific days of the year when an event should recur.
        /// </summary>
        List<int> ByYearDay { get; }

        /// <summary>
        /// Gets the date this event should recur until.
        /// </summary>
        DateTime RecurrsUntil { get; }

        /// <summary>
        /// Gets the number of occurrences for this event.
        /// </summary>
        long OccurrencesCount { get; }

        /// <summary>
        /// Method value of the event. It can be set here, unlike the calendar's Method.
        /// </summary>
        string Method { get; set; }

        /// <summary>
        /// Indicates whether the event is a request.
        /// </summary>
        bool IsRequest { get; }

        /// <summary>
        /// Weekday rules as pairs of day and ordinal position counted from the beginning.
        /// </summary>
        List<(DayOfWeek day, int numberFromBeginning)> ByDay { get; }

        /// <summary>
        /// Gets the recurrence id.
        /// </summary>
        long RecurrenceId { get; }

        /// <summary>
        /// Compares this event's recurrence with another event's.
        /// </summary>
        RecurrenceDifference CompareRecurrence(ICalendarEvent other);

        /// <summary>
        /// Looks up a property value by its name.
        /// </summary>
        object GetPropertyValue(string propertyName);
    }
}
