using System;
using OfficeSuite.Organizer.Common.Enums;
using OfficeSuite.Organizer.Data;

namespace OfficeSuite.Calendar.Storage.Entities;

/// <summary>
/// Possible names of columns defined in <see cref="ICalendarReminderData"/> entity.
/// </summary>
public enum CalendarReminderColumn : ulong
{
    /// <summary>
    /// Column holding the value of <see cref="ICalendarReminderData.Id"/> property.
    /// </summary>
    [ColumnType(typeof (ulong), false)]
    Id = 0x000001,

    /// <summary>
    /// Column holding the value of <see cref="ICalendarReminderData.EventId"/> property.
    /// </summary>
    [ColumnType(typeof (ulong), false)]
    EventId = 0x000002,

    /// <summary>
    /// Column holding the value of <see cref="ICalendarReminderData.SyncFlag"/> property.
    /// </summary>
    [ColumnType(typeof (SyncFlag), false)]
    SyncFlag = 0x000004,

    /// <summary>
    /// Column holding the value of <see cref="ICalendarReminderData.LocalVersion"/> property.
    /// </summary>
    [ColumnType(typeof (ulong), false)]
    LocalVersion = 0x000008,

    /// <summary>
    /// Column holding the value of <see cref="ICalendarReminderData.Action"/> property.
    /// </summary>
    [ColumnType(typeof (string), false)]
    Action = 0x000010,

    /// <summary>
    /// Column holding the value of <see cref="ICalendarReminderData.TriggerDate"/> property.
    /// </summary>
    [ColumnType(typeof (long?), false, GeneratePropertyChangedCallback = true)]
    TriggerDate = 0x000020,

    /// <summary>
    /// Column holding the value of <see cref="ICalendarReminderData.TriggerDuration"/> property.
    /// </summary>
    [ColumnType(typeof (int?), false, GeneratePropertyChangedCallback = true)]
    TriggerDuration = 0x000040,

    /// <summary>
    /// Column holding the value of <see cref="ICalendarReminderData.Repeat"/> property.
    /// </summary>
    [ColumnType(typeof (int), false)]
    Repeat = 0x000080,

    /// <summary>
    /// Column holding the value of <see cref="ICalendarReminderData.Description"/> property.
    /// </summary>
    [ColumnType(typeof (string), false)]
    Description = 0x000100,
}
