using System;
using OfficeSuite.Calendar.Domain;
using OfficeSuite.Organizer.Common;
using OfficeSuite.Organizer.Common.Enums;
using OfficeSuite.Organizer.Data;

namespace OfficeSuite.Calendar.Storage.Entities;

/// <summary>
/// Possible names of columns defined in the ICalendarEventData entity. Each member is a distinct
/// single bit, running from Id at 0x1 (bit 0) to OnlineMeetingConfLink at 0x2000000000000 (bit 49).
/// That leaves bits 50 to 63 for new columns. From ByMonth (0x100000000, bit 32) upward the values
/// no longer fit in 32 bits, so they need the ulong base. Differing digit counts in the hex
/// literals do not change the values.
/// </summary>
public enum CalendarEventColumn : ulong
{
    /// <summary>
    /// Column holding the value of <see cref="ICalendarEventData.Id"/> property.
    /// </summary>
    [ColumnType(typeof(ulong), false)]
    Id = 0x0000001,

    /// <summary>
    /// Column holding the value of <see cref="ICalendarEventData.RemoteId"/> property.
    /// </summary>
    [ColumnType(typeof(string), false, Documentation = "Identifier used for object identification on both server and client. This identifier identifies the event in its concrete folder on the server, it is usually the URL to the event on the server.")]
    RemoteId = 0x0000002,

    /// <summary>
    /// Column holding the value of <see cref="ICalendarEventData.RemoteVersionId"/> property.
    /// </summary>
    [ColumnType(typeof(string), false, Documentation = "Version Identifier used for versioning on both server and client.")]
    RemoteVersionId = 0x0000004,

    /// <summary>
    /// Column holding the value of <see cref="ICalendarEventData.SyncFlag"/> property.
    /// </summary>
    [ColumnType(typeof(SyncFlag), false, Documentation = "If this flag is set, the calendar event needs to be synchronized with the DB/server.")]
    SyncFlag = 0x0000008,

    /// <summary>
    /// Column holding the value of <see cref="ICalendarEventData.LocalVersion"/> property.
    /// </summary>
    [ColumnType(typeof(ulong), false, Documentation = "Local version of the changes that happened to the event. Used in the synchronization in cases when the local version has changed inbetween synchronization in which case the changes are cancelled.")]
    LocalVersion = 0x0000010,

    /// <summary>
    /// Column holding the value of <see cref="ICalendarEventData.CalendarUid"/> property.
    /// </summary>
    [ColumnType(typeof(ulong), false, Documentation = "Id of the folder which contains the calendar event.")]
    FolderId = 0x0000020,

    /// <summary>
    /// Column holding the value of <see cref="ICalendarEventData.CreationDate"/> property.
    /// </summary>
    [ColumnType(typeof(long), false, Documentation = "Event creation date.", GeneratePropertyChangedCallback = true)]
    CreationDate = 0x0000040,

    /// <summary>
    /// Column holding the value of <see cref="ICalendarEventData.StartDate"/> property.
    /// </summary>
    [ColumnType(typeof(long), false, Documentation = "Event kick-off date.", GeneratePropertyChangedCallback = true)]
    StartDate = 0x000080,

    /// <summary>
    /// Column holding the value of <see cref="ICalendarEventData.StartDateTimeZoneId"/> property.
    /// </summary>
    [ColumnType(typeof(string), false, Documentation = "Kick-off date time zone identifier.")]
    StartDateTimeZoneId = 0x00100,

    /// <summary>
    /// Column holding the value of <see cref="ICalendarEventData.EndDate"/> property.
    /// </summary>
    [ColumnType(typeof(long), false, Documentation = "Event finish date.", GeneratePropertyChangedCallback = true)]
    EndDate = 0x00200,

    /// <summary>
    /// Column holding the value of <see cref="ICalendarEventData.EndDateTimeZoneId"/> property.
    /// </summary>
    [ColumnType(typeof(string), false, Documentation = "Finish date time zone identifier.")]
    EndDateTimeZoneId = 0x00400,

    /// <summary>
    /// Column holding the value of <see cref="ICalendarEventData.RecurrenceType"/> property.
    /// </summary>
    [ColumnType(typeof(EventRecurrenceType), false, Documentation = "Specifies if the event is a single event, part of series or speciffic modification of a series.")]
    RecurrenceType = 0x00800,

    /// <summary>
    /// Column holding the value of <see cref="ICalendarEventData.Summary"/> property.
    /// </summary>
    [ColumnType(typeof(string), false, Documentation = "Event summary.")]
    Summary = 0x001000,

    /// <summary>
    /// Column holding the value of <see cref="ICalendarEventData.Description"/> property.
    /// </summary>
    [ColumnType(typeof(string), false, Documentation = "Event description.")]
    Description = 0x002000,

    /// <summary>
    /// Column holding the value of <see cref="ICalendarEventData.Location"/> property.
    /// </summary>
    [ColumnType(typeof(string), false, Documentation = "Event location.")]
    Location = 0x004000,

    /// <summary>
    /// Column holding the value of <see cref="ICalendarEventData.Categories"/> property.
    /// </summary>
    [ColumnType(typeof(string), false, Documentation = "Comma separated list of categories which describe the event.")]
    Categories = 0x008000,

    /// <summary>
    /// Column holding the value of <see cref="ICalendarEventData.ScheduleType"/> property.
    /// </summary>
    [ColumnType(typeof(EventScheduleType), false, Documentation = "Specifies if the event is public or private.")]
    ScheduleType = 0x010000,

    /// <summary>
    /// Column holding the value of <see cref="ICalendarEventData.Transparency"/> property.
    /// </summary>
    [ColumnType(typeof(EventTransparency), false, Documentation = "Time Transparency is the characteristic of an event that determines whether it appears to consume time on a calendar.")]
    Transparency = 0x020000,

    /// <summary>
    /// Column holding the value of <see cref="ICalendarEventData.IntendedTransparency"/> property.
    /// </summary>
    [ColumnType(typeof(EventTransparency), false, Documentation = "The original intended event transparency upon receiving it from an invitation. Stored in order to support Outlook (X-MS-Intended-Transparency).")]
    IntendedTransparency = 0x040000,

    /// <summary>
    /// Column holding the value of <see cref="ICalendarEventData.EventStatus"/> property.
    /// </summary>
    [ColumnType(typeof(ParticipationStatus), false, Documentation = "Defines current event status. Values can be.")]
    EventStatus = 0x080000,

    /// <summary>
    /// Column holding the value of <see cref="ICalendarEventData.Duration"/> property.
    /// </summary>
    [ColumnType(typeof(long), false, Documentation = "Duration of each occurence/event.")]
    Duration = 0x0100000,

    /// <summary>
    /// Column holding the value of <see cref="ICalendarEventData.Frequency"/> property.
    /// </summary>
    [ColumnType(typeof(RecurrenceFrequency), false, Documentation = "Specifies the interval unit by which event recurrencies are separated (if the event is recurrent at all).")]
    Frequency = 0x0200000,

    /// <summary>
    /// Column holding the end of the recurrence as a long. Like CreationDate, StartDate, EndDate,
    /// RecurrenceId and ComponentLastModified, it asks for a property-changed callback.
    /// </summary>
    [ColumnType(typeof(long), false, Documentation = "The end datetime of the recurrence.", GeneratePropertyChangedCallback = true)]
    Until = 0x400000,

    /// <summary>
    /// Column holding the value of <see cref="ICalendarEventData.RecurrenceCount"/> property.
    /// </summary>
    [ColumnType(typeof(int), false, Documentation = "Specifies the total number of events in a series.")]
    RecurrenceCount = 0x00800000,

    /// <summary>
    /// Column holding the value of <see cref="ICalendarEventData.RecurrenceInterval"/> property.
    /// </summary>
    [ColumnType(typeof(int), false, Documentation = "Specifies the interval between two event recurrencies (defined by RecurrenceType).")]
    RecurrenceInterval = 0x01000000,

    /// <summary>
    /// Column holding the value of <see cref="ICalendarEventData.BySecond"/> property.
    /// </summary>
    [ColumnType(typeof(string), false, Documentation =
        "Contains comma-separated list of second values on which the event recurrs. Describes the 'bySeclist' property from ICalendar specification:\r\n" +
        "byseclist  = seconds / ( seconds *(\",\" seconds) )\r\n" +
        "seconds    = 1DIGIT / 2DIGIT       ;0 to 59"
    )]
    BySecond = 0x02000000,

    /// <summary>
    /// Column holding the value of <see cref="ICalendarEventData.ByMinute"/> property.
    /// </summary>
    [ColumnType(typeof(string), false, Documentation =
        "Contains comma-separated list of minute values on which the event recurrs. Describes the 'byminlist' property from ICalendar specification.\r\n" +
        "byminlist = minutes / ( minutes *(\",\" minutes) )\r\n" +
        "minutes = 1DIGIT / 2DIGIT       ;0 to 59"
    )]
    ByMinute = 0x04000000,

    /// <summary>
    /// Column holding the value of <see cref="ICalendarEventData.ByHour"/> property.
    /// </summary>
    [ColumnType(typeof(string), false, Documentation =
        "Contains comma-separated list of hour values on which the event recurrs. Describes the 'byhrlist' property from ICalendar specification.\r\n" +
        "byhrlist = hour / ( hour *(\",\" hour) )\r\n" +
        "hour = = 1DIGIT / 2DIGIT       ;0 to 23"
    )]
    ByHour = 0x08000000,

    /// <summary>
    /// Column holding the value of <see cref="ICalendarEventData.ByDay"/> property.
    /// </summary>
    [ColumnType(typeof(string), false, Documentation =
        "Contains comma-separated list of week day values on which the event recurrs. Describes the 'bywdaylist ' property from ICalendar specification.\r\n" +
        "bywdaylist = weekdaynum / ( weekdaynum *(\",\" weekdaynum) )\r\n" +
        "weekdaynum = [([plus] ordwk / minus ordwk)] weekday\r\n" +
        "plus = \"+\"\r\nminus = \"-\"\r\nordwk = 1DIGIT / 2DIGIT       ;1 to 53\r\nweekday    = \"SU\" / \"MO\" / \"TU\" / \"WE\" / \"TH\" / \"FR\" / \"SA\"\r\n" +
        ";Corresponding to SUNDAY, MONDAY, TUESDAY, WEDNESDAY, THURSDAY,\r\n;FRIDAY, SATURDAY and SUNDAY days of the week."
    )]
    ByDay = 0x10000000,

    /// <summary>
    /// Column holding the value of <see cref="ICalendarEventData.ByMonthDay"/> property.
    /// </summary>
    [ColumnType(typeof(string), false, Documentation =
        "Contains comma-separated list of month day values on which the event recurrs. Describes the 'bymodaylist' property from ICalendar specification.\r\n" +
        "bymodaylist = monthdaynum / ( monthdaynum *(\",\" monthdaynum) )\r\n" +
        "monthdaynum = ([plus] ordmoday) / (minus ordmoday)\r\n" +
        "ordmoday   = 1DIGIT / 2DIGIT       ;1 to 31"
    )]
    ByMonthDay = 0x20000000,

    /// <summary>
    /// Column holding the value of <see cref="ICalendarEventData.ByYearDay"/> property.
    /// </summary>
    [ColumnType(typeof(string), false, Documentation =
        "Contains comma-separated list of year day values on which the event recurrs. Describes the 'byyrdaylist' property from ICalendar specification.\r\n" +
        "yeardaynum = ([plus] ordyrday) / (minus ordyrday)\r\n" +
        "ordyrday   = 1DIGIT / 2DIGIT / 3DIGIT      ;1 to 366"
    )]
    ByYearDay = 0x40000000,

    /// <summary>
    /// Column holding the value of <see cref="ICalendarEventData.ByWeekNo"/> property.
    /// </summary>
    [ColumnType(typeof(string), false, Documentation =
        "Contains comma-separated list of week number values on which the event recurrs. Describes the 'bywknolist' property from ICalendar specification.\r\n" +
        "bywknolist = weeknum / ( weeknum *(\",\" weeknum) )\r\n" +
        "weeknum    = ([plus] ordwk) / (minus ordwk)"
    )]
    ByWeekNo = 0x80000000,

    /// <summary>
    /// Column holding the value of <see cref="ICalendarEventData.ByMonth"/> property.
    /// </summary>
    [ColumnType(typeof(string), false, Documentation =
        "Contains comma-separated list of month values on which the event recurrs. Describes the 'bymolist' property from ICalendar specification.\r\n" +
        "bymolist   = monthnum / ( monthnum *(\",\" monthnum) )\r\n" +
        "monthnum   = 1DIGIT / 2DIGIT       ;1 to 12"
    )]
    ByMonth = 0x100000000,

    /// <summary>
    /// Column holding the value of <see cref="ICalendarEventData.BySetPos"/> property.
    /// </summary>
    [ColumnType(typeof(string), false, Documentation =
        "The BYSETPOS rule part specifies a COMMA character (US-ASCII decimal 44) separated list of values which corresponds to the nth occurrence within the set of events\r\n" +
        "specified by the rule. Valid values are 1 to 366 or -366 to -1. It MUST only be used in conjunction with another BYxxx rule part.\r\n" +
        "For example \"the last work day of the month\" could be represented as:\r\n" +
        "RRULE:FREQ=MONTHLY;BYDAY=MO,TU,WE,TH,FR;BYSETPOS=-1\r\n" +
        "Each BYSETPOS value can include a positive (+n) or negative (-n) integer.\r\n" +
        "If present, this indicates the nth occurrence of the specific occurrence within the set of events specified by the rule.\r\n" +
        "If BYxxx rule part values are found which are beyond the available scope (ie, BYMONTHDAY=30 in February), they are simply ignored."
    )]
    BySetPos = 0x200000000,

    /// <summary>
    /// Column holding the value of <see cref="ICalendarEventData.WeekStart"/> property.
    /// </summary>
    [ColumnType(typeof(DayOfWeek), false, Documentation = "Specifies which day is considered to be the start of the week, used in weekday recurrence calculations. Depends on user regional settings.")]
    WeekStart = 0x400000000,

    /// <summary>
    /// Column holding the value of <see cref="ICalendarEventData.RecurrenceId"/> property.
    /// </summary>
    [ColumnType(typeof(long), false, Documentation = "Identifier used for modified or deleted occurencies of the event.", GeneratePropertyChangedCallback = true)]
    RecurrenceId = 0x800000000,

    /// <summary>
    /// Column holding the value of <see cref="ICalendarEventData.RecurrenceIdTimeZoneId"/> property.
    /// </summary>
    [ColumnType(typeof(string), false, Documentation = "Timezone Identifier for the recurrence Id.")]
    RecurrenceIdTimeZoneId = 0x1000000000,

    /// <summary>
    /// Column holding the value of <see cref="ICalendarEventData.DeletedOcurrences"/> property.
    /// </summary>
    [ColumnType(typeof(string), false, Documentation = "Comma-separated list of occurrence timestamps (DateTime.Ticks) which should not take place as part of the series.")]
    DeletedOcurrences = 0x2000000000,

    /// <summary>
    /// Column holding the value of <see cref="ICalendarEventData.OverridenRecurrenceIds"/> property.
    /// </summary>
    [ColumnType(typeof(string), false, Documentation = "Property of the main recurrence event. Represents a comma-separated list of recurrence ids (DateTime.Ticks) which differ from the main event.")]
    OverridenRecurrenceIds = 0x4000000000,

    /// <summary>
    /// Column holding the value of <see cref="ICalendarEventData.ComponentIdentifier"/> property.
    /// </summary>
    [ColumnType(typeof(string), false, Documentation = "Identifier used for object identification on both server and client.")]
    ComponentIdentifier = 0x8000000000,

    /// <summary>
    /// Column holding the value of <see cref="ICalendarEventData.ComponentSequence"/> property.
    /// </summary>
    [ColumnType(typeof(int), false, Documentation = "Revision number of this concrete event. Each time the event is modified the sequence number is increased by 1.")]
    ComponentSequence = 0x10000000000,

    /// <summary>
    /// Column holding the value of <see cref="ICalendarEventData.ComponentLastModified"/> property.
    /// </summary>
    [ColumnType(typeof(long), false, Documentation = "Last modification date of this concrete event.", GeneratePropertyChangedCallback = true)]
    ComponentLastModified = 0x20000000000,

    /// <summary>
    /// Column holding the value of <see cref="ICalendarEventData.OrganizerDisplayName"/> property.
    /// </summary>
    [ColumnType(typeof(string), false, Documentation = "Display name of event organizer.")]
    OrganizerDisplayName = 0x40000000000,

    /// <summary>
    /// Column holding the value of <see cref="ICalendarEventData.OrganizerAddress"/> property.
    /// </summary>
    [ColumnType(typeof(string), false, Documentation = "Address of event organizer.")]
    OrganizerAddress = 0x80000000000,

    /// <summary>
    /// Stores comments from attendees
    /// </summary>
    [ColumnType(typeof(string), false, Documentation = "Stores comments from attendees")]
    Comment = 0x100000000000,

    /// <summary>
    /// The priority of this event.
    /// </summary>
    [ColumnType(typeof(int), false, Documentation = "Priority of the event from highest (1) to lowest (9), normal is 5.")]
    Priority = 0x200000000000,
    
    /// <summary>
    /// Column holding the online meeting join URL. 0x400000000000 is bit 46.
    /// </summary>
    [ColumnType(typeof(string), false, Documentation = "URL for joining an Online Meeting")]
    OnlineMeetingJoinUrl = 0x400000000000,
    
    /// <summary>
    /// Column holding the online meeting properties as a string. 0x800000000000 is bit 47.
    /// </summary>
    [ColumnType(typeof(string), false, Documentation = "Properties of an Online Meeting")]
    OnlineMeetingProperties = 0x800000000000,
    
    /// <summary>
    /// Column holding the online meeting update URL. 0x1000000000000 is bit 48.
    /// </summary>
    [ColumnType(typeof(string), false, Documentation = "URL for updating an Online Meeting")]
    OnlineMeetingUpdateUrl = 0x1000000000000,
    
    /// <summary>
    /// Column holding the online meeting link for conference devices. 0x2000000000000 is bit 49,
    /// the highest used, so the next column takes 0x4000000000000.
    /// </summary>
    [ColumnType(typeof(string), false, Documentation = "URL for joining an Online Meeting for analogue-to-digital proxy conference devices")]
    OnlineMeetingConfLink = 0x2000000000000
}
