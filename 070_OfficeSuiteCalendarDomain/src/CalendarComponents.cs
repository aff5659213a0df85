using System;
using System.ComponentModel;

namespace OfficeSuite.Calendar.Domain;

public enum CalendarAttendeeType
{
    [Description("UNKNOWN")]
    Unknown,
    [Description("INDIVIDUAL")]
    Individual,
    [Description("GROUP")]
    Group,
    [Description("RESOURCE")]
    Resource,
    [Description("ROOM")]
    Room,
}

public enum CalendarAttendeeRole
{
    None,
    [Description("REQ-PARTICIPANT")]
    RequiredAttendee,
    [Description("OPT-PARTICIPANT")]
    OptionalAttendee,
    [Description("CHAIR")]
    OrganizingAttendee,
    [Description("NON-PARTICIPANT")]
    NonAttendent
}

/// <summary>
/// Each value is a distinct power of two so several components can be combined in one value and
/// tested with HasFlag. None must stay zero.
/// </summary>
[Flags]
public enum CalendarComponents
{
    None = 0,
    VEvent = 1,
    VToDo = 2,
    VPoll = 4,
    VJournal = 8,
    VFreeBusy = 16
}

public enum EventScheduleType
{
    None,
    Public,
    Private,
    Confidential,
}

public enum AgentSchedulerType
{
    [Description("")]
    None,
    [Description("CLIENT")]
    Client,
    [Description("SERVER")]
    Server
}

public enum EventRecurrenceType
{
    /// <summary>
    /// This event is standalone event
    /// </summary>
    Single,

    /// <summary>
    /// This event is a recurring event
    /// </summary>
    Recurring,

    /// <summary>
    /// This event is an occurrence of a recurring event
    /// </summary>
    Occurrence,

    /// <summary>
    /// This event is an overridden event of a recurring event
    /// </summary>
    Overridden
}

public enum RecurrenceFrequency
{
    None,
    Secondly,
    Minutely,
    Hourly,
    Daily,
    Weekly,
    Monthly,
    Yearly
}

public enum OcurrenceFrequency
{
    /// <summary>
    /// int.MinValue keeps None clear of every real position. Zero is never a position, and
    /// negatives count back from the end.
    /// </summary>
    None = int.MinValue,
    FifthToLast = -5,
    FourthToLast = -4,
    ThirdToLast = -3,
    SecondToLast = -2,
    Last = -1,
    First = 1,
    Second = 2,
    Third = 3,
    Fourth = 4,
    Fifth = 5,
}
