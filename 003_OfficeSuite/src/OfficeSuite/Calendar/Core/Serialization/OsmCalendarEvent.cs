/*
 * Wraps an Ical.Net event as the app's ICalendarEvent and adds an Exchange mode that changes how
 * all-day events and recurrence ids are worked out. The copy constructor turns a parsed
 * CalendarEvent into this type and rewraps attendees and the organizer so the interface views can
 * see them. Read-only properties then derive local and UTC times and recurrence details from the
 * first rule, and report which rule parts differ between two events. The Exchange flag and Id are
 * fixed at construction.
 */
using Ical.Net;
using Ical.Net.CalendarComponents;
using Ical.Net.DataTypes;
using OfficeSuite.Calendar.Core.DataServices;
using OfficeSuite.Framework;
using OfficeSuite.Organizer.Common.Enums;
using OfficeSuite.Organizer.Core.Interfaces;
using System;
using System.Collections.Generic;
using System.Linq;

namespace OfficeSuite.Calendar.Core.Serialization;

public class OsmCalendarEvent : CalendarEvent, ICalendarEvent
{
    /// <summary>
    /// Set only by the constructors. It switches IsAllDay and GetRecurrenceId to their Exchange
    /// rules.
    /// </summary>
    private readonly bool _isExchange;

    public OsmCalendarEvent()
        : this(false)
    {
    }

    public OsmCalendarEvent(bool isExchange)
    {
        _isExchange = isExchange;
    }

    /// <summary>
    /// Only this constructor sets Id; the other two leave it at 0.
    /// </summary>
    public OsmCalendarEvent(CalendarEvent calendarEvent, bool isExchange, ulong id)
    {
        foreach (var attendee in calendarEvent.Attendees)
        {
            // Each attendee is wrapped because the plain Ical.Net Attendee would be dropped by the
            // OfType<IAttendee> filter in ICalendarEvent.Attendees.
            this.Attendees.Add(new OsmAttendee(attendee));
        }

        Categories = calendarEvent.Categories;
        Class = calendarEvent.Class;
        Column = calendarEvent.Column;
        Comments = calendarEvent.Comments;
        Contacts = calendarEvent.Contacts;
        Created = calendarEvent.Created;
        Description = calendarEvent.Description;
        base.DtEnd = calendarEvent.DtEnd;
        DtStamp = calendarEvent.DtStamp;
        DtStart = calendarEvent.DtStart;
        // Ical.Net 5 keeps DTEND (End is its other name) and DURATION exclusive: only the one that the event has is copied.
        if (calendarEvent.DtEnd is null) Duration = calendarEvent.Duration;
        if (calendarEvent.Duration is null) End = calendarEvent.End;
        ExceptionDates.AddRange(calendarEvent.ExceptionDates.GetAllDates());
        ExceptionRules = calendarEvent.ExceptionRules;
        GeographicLocation = calendarEvent.GeographicLocation;
        Group = calendarEvent.Group;
        // IsAllDay follows DtStart (a date without time), copied below.
        LastModified = calendarEvent.LastModified;
        Line = calendarEvent.Line;
        Location = calendarEvent.Location;
        Name = calendarEvent.Name;
        // An OsmOrganizer is always created, even when the source has no organizer (its fields are
        // then null), so the Organizer property's IOrganizer cast finds an object.
        base.Organizer =
            new OsmOrganizer
            {
                Value = calendarEvent.Organizer?.Value,
                CommonName = calendarEvent.Organizer?.CommonName
            };
        Parent = calendarEvent.Parent;
        Priority = calendarEvent.Priority;
        RecurrenceDates.AddRange(calendarEvent.RecurrenceDates.GetAllPeriods());
        base.RecurrenceId = calendarEvent.RecurrenceId;
        RecurrenceRules = calendarEvent.RecurrenceRules;
        RelatedComponents = calendarEvent.RelatedComponents;
        RequestStatuses = calendarEvent.RequestStatuses;
        Resources = calendarEvent.Resources;
        Sequence = calendarEvent.Sequence;
        Start = calendarEvent.Start;
        Status = calendarEvent.Status;
        Summary = calendarEvent.Summary;
        Transparency = calendarEvent.Transparency;
        Uid = calendarEvent.Uid;
        Url = calendarEvent.Url;

        _isExchange = isExchange;
        Id = id;
    }

    /// <summary>
    /// An event is all-day when Start has no time part. In Exchange mode it is also all-day when
    /// Start and End are both unzoned or UTC and both fall exactly on midnight. For example, 00:00
    /// UTC to 00:00 UTC the next day has tick counts divisible by TicksPerDay, so it counts as
    /// all-day.
    /// </summary>
    public override bool IsAllDay
    {
        get
        {
            var isAllDay = false;

            if (_isExchange)
            {
                if (Start.TimeZoneName == null || Start.TimeZoneName == "UTC" || Start.IsUtc || Start.TimeZoneName == "Etc/UTC")
                {
                    if (Start.Value.Ticks % TimeSpan.TicksPerDay == 0)
                    {
                        if (End.TimeZoneName == null || End.TimeZoneName == "UTC" || End.IsUtc || End.TimeZoneName == "Etc/UTC")
                        {
                            if (End.Value.Ticks % TimeSpan.TicksPerDay == 0)
                            {
                                isAllDay = true;
                            }
                        }
                    }
                }
            }

            // Outside Exchange mode, isAllDay stays false, so only HasTime decides.
            return !Start.HasTime || isAllDay;
        }
    }

    /// <summary>
    /// When the event has no end, it falls back to the start. DifferentStartEndDates and
    /// DifferentStartEndTimeZones depend on this.
    /// </summary>
    public new CalDateTime DtEnd => base.DtEnd ?? DtStart;

    public bool IsRecurring => RecurrenceRules.Any();

    public int Interval => RecurrenceRules.First()?.Interval ?? 0;

    /// <summary>
    /// Returns flags for every rule part that differs, comparing only the first recurrence rule of
    /// each event. The result is None when the other event is not an OsmCalendarEvent or when
    /// either side has no rule. For example, a weekly rule against a daily rule that is otherwise
    /// identical yields just Frequency.
    /// </summary>
    public RecurrenceDifference CompareRecurrence(ICalendarEvent other)
    {
        if (!(other is OsmCalendarEvent osmOther))
        {
            return RecurrenceDifference.None;
        }

        var result = RecurrenceDifference.None;

        var recur = RecurrenceRules.FirstOrDefault();
        var recurOther = osmOther.RecurrenceRules.FirstOrDefault();

        if (recur != null && recurOther != null)
        {
            if (!recur.BySecond.SequenceEqual(recurOther.BySecond))
            {
                result |= RecurrenceDifference.BySecond;
            }

            if (!recur.ByMinute.SequenceEqual(recurOther.ByMinute))
            {
                result |= RecurrenceDifference.ByMinute;
            }

            if (!recur.ByHour.SequenceEqual(recurOther.ByHour))
            {
                result |= RecurrenceDifference.ByHour;
            }

            if (!recur.ByDay.SequenceEqual(recurOther.ByDay))
            {
                result |= RecurrenceDifference.ByDay;
            }

            if (!recur.ByMonth.SequenceEqual(recurOther.ByMonth))
            {
                result |= RecurrenceDifference.ByMonth;
            }

            if (!recur.ByMonthDay.SequenceEqual(recurOther.ByMonthDay))
            {
                result |= RecurrenceDifference.ByMonthDay;
            }

            if (!recur.BySetPosition.SequenceEqual(recurOther.BySetPosition))
            {
                result |= RecurrenceDifference.BySetPosition;
            }

            if (!recur.ByWeekNo.SequenceEqual(recurOther.ByWeekNo))
            {
                result |= RecurrenceDifference.ByWeekNo;
            }

            if (!recur.ByYearDay.SequenceEqual(recurOther.ByYearDay))
            {
                result |= RecurrenceDifference.ByYearDay;
            }

            if (recur.Count != recurOther.Count)
            {
                result |= RecurrenceDifference.Count;
            }

            if (recur.FirstDayOfWeek != recurOther.FirstDayOfWeek)
            {
                result |= RecurrenceDifference.FirstDayOfWeek;
            }

            if (recur.Frequency != recurOther.Frequency)
            {
                result |= RecurrenceDifference.Frequency;
            }

            if (recur.Interval != recurOther.Interval)
            {
                result |= RecurrenceDifference.Interval;
            }

            if (recur.Until != recurOther.Until)
            {
                result |= RecurrenceDifference.Until;
            }
        }

        return result;
    }

    /// <summary>
    /// All-day starts are returned as stored wall-clock values so that midnight does not shift by
    /// the local offset. Timed starts go through UTC to machine-local time.
    /// </summary>
    public DateTime? DtStartLocal =>
        IsAllDay ? DtStart.Value : DtStart?.AsUtc.ToLocalTime();

    public DateTime? DtStartUtc =>
        IsAllDay ? DtStart.Value : DtStart?.AsUtc;

    DateTime? ICalendarEvent.DtStart => DtStart.Value;

    string ICalendarEvent.StartTimeZone => DtStart.TzId;

    /// <summary>
    /// These read base.DtEnd, not the DtEnd fallback, so they are null when the event has no end.
    /// </summary>
    public DateTime? DtEndLocal =>
        IsAllDay ? base.DtEnd?.Value : base.DtEnd?.AsUtc.ToLocalTime();

    public DateTime? DtEndUtc =>
        IsAllDay ? base.DtEnd?.Value : base.DtEnd?.AsUtc;

    DateTime? ICalendarEvent.DtEnd => base.DtEnd?.Value;

    string ICalendarEvent.EndTimeZone => base.DtEnd?.TzId;

    /// <summary>
    /// Falls back to the current local time when LastModified is missing or holds a default date.
    /// Otherwise the UTC value is converted to local time through a DateTimeOffset.
    /// </summary>
    public DateTime LastModifiedLocal
    {
        get
        {
            var lastModified = DateTime.Now;

            if (LastModified != null && LastModified.Date != default &&
                (LastModified is null ? default : new DateTimeOffset(LastModified.AsUtc)) is var dtOffset && dtOffset != default)
            {
                lastModified = dtOffset.LocalDateTime;
            }

            return lastModified;
        }
    }

    public DateTime? DtStampUtc => DtStamp?.Value;

    /// <summary>
    /// In Exchange mode the id is the tick count of RECURRENCE-ID, or 0 if there is none. The raw
    /// ticks are used when the id is unzoned or UTC, when the start is UTC, or when the event is
    /// all-day. Otherwise the value is converted to UTC first. Outside Exchange mode the work is
    /// delegated to CalNetExtensions.GetRecurrenceId.
    /// </summary>
    public long GetRecurrenceId()
    {
        var recurrenceId = 0L;

        if (_isExchange)
        {
            if (base.RecurrenceId != null)
            {
                if (base.RecurrenceId.TzId == null || base.RecurrenceId.TzId == "UTC" || DtStart.TimeZoneName == "UTC" || IsAllDay)
                {
                    recurrenceId = base.RecurrenceId.Value.Ticks;
                }
                else
                {
                    recurrenceId = base.RecurrenceId.AsUtc.Ticks;
                }
            }
        }
        else
        {
            recurrenceId = CalNetExtensions.GetRecurrenceId(this);
        }

        return recurrenceId;
    }

    /// <summary>
    /// Unlike GetRecurrenceId, the getter returns the raw ticks without any UTC conversion, and 0
    /// when the id is absent. The setter treats the ticks as UTC.
    /// </summary>
    public new long RecurrenceId
    {
        get => base.RecurrenceId?.Value.Ticks ?? 0;
        set => base.RecurrenceId = new CalDateTime(new DateTime(value, DateTimeKind.Utc));
    }

    /// <summary>
    /// Only the first rule is read. A missing rule, or any frequency outside the four listed (such
    /// as hourly), maps to None.
    /// </summary>
    public RecurrenceType RecurrenceType => RecurrenceRules.FirstOrDefault()?.Frequency switch
    {
        FrequencyType.Daily => RecurrenceType.Daily,
        FrequencyType.Weekly => RecurrenceType.Weekly,
        FrequencyType.Monthly => RecurrenceType.Monthly,
        FrequencyType.Yearly => RecurrenceType.Yearly,
        _ => RecurrenceType.None
    };

    IEnumerable<IAttendee> ICalendarEvent.Attendees => Attendees.OfType<IAttendee>();

    public new IOrganizer Organizer => base.Organizer as IOrganizer;

    /// <summary>
    /// Reads and writes the METHOD of the owning calendar. Setting it has no effect while the event
    /// is not attached to a calendar.
    /// </summary>
    public string Method
    {
        get => Calendar?.Method;
        set
        {
            if (Calendar != null)
            {
                Calendar.Method = value;
            }
        }
    }

    /// <summary>
    /// The comparison ignores case. The result is false when there is no calendar or no method.
    /// </summary>
    public bool IsRequest => Calendar?.Method?.Equals("REQUEST", StringComparison.InvariantCultureIgnoreCase) ?? false;

    /// <summary>
    /// Uses the DtEnd fallback, so an event without an end compares its start with itself and gives
    /// false.
    /// </summary>
    public bool DifferentStartEndDates =>
        DtStart.Date != DtEnd.Date;

    public bool DifferentStartEndTimeZones =>
        DtStart.TzId != DtEnd.TzId;

    public List<int> ByMonth => RecurrenceRules.First()?.ByMonth;

    public List<int> ByWeekNo => RecurrenceRules.First()?.ByWeekNo;

    public List<int> ByYearDay => RecurrenceRules.First()?.ByYearDay;

    public List<int> ByMonthDay => RecurrenceRules.First()?.ByMonthDay;
    
    public DateTime RecurrsUntil => RecurrenceRules.First()?.Until?.Value ?? default;

    public long OccurrencesCount => RecurrenceRules.First()?.Count ?? 0;

    /// <summary>
    /// Each BYDAY entry becomes a weekday paired with its offset, using 0 when there is no offset.
    /// So "MO" gives (Monday, 0) and "2MO" gives (Monday, 2).
    /// </summary>
    public List<(DayOfWeek day, int numberFromBeginning)> ByDay
    {
        get
        {
            var recurrencePattern = RecurrenceRules.First();

            if (recurrencePattern == null)
            {
                return null;
            }

            return recurrencePattern.ByDay.Select(wd => (wd.DayOfWeek, wd.Offset ?? 0)).ToList();
        }
    }
    public ulong Id { get; }

    /// <summary>
    /// Looks up the named iCalendar property and returns its value, or null when the property is
    /// not present.
    /// </summary>
    public object GetPropertyValue(string propertyName) =>
        Properties[propertyName]?.Value;

    string ICalendarEvent.Location => Location;

    string ICalendarEvent.Status => Status;
}
