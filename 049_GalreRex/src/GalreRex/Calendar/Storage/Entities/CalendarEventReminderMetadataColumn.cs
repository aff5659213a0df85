using OfficeSuite.Organizer.Data;

namespace OfficeSuite.Calendar.Storage.Entities;

/// <summary>
/// Possible names of columns defined in <see cref="ICalendarEventReminderMetadataData"/> entity.
/// </summary>
public enum CalendarEventReminderMetadataColumn : ulong
{
    /// <summary>
    /// Column holding the value of <see cref="ICalendarEventReminderMetadataData.Id"/> property.
    /// </summary>
    [ColumnType(typeof (ulong), false)]
    Id = 0x000001,

    /// <summary>
    /// Column holding the value of <see cref="ICalendarEventReminderMetadataData.ComponentIdentifier"/> property.
    /// </summary>
    [ColumnType(typeof(string), false)]
    ComponentIdentifier = 0x000002,

    /// <summary>
    /// Column holding the value of <see cref="ICalendarEventReminderMetadataData.SnoozedReminders"/> property.
    /// </summary>
    [ColumnType(typeof(string), false)]
    SnoozedReminders = 0x000004,
    
    /// <summary>
    /// Column holding the value of <see cref="ICalendarEventReminderMetadataData.LastReminder"/> property.
    /// </summary>
    [ColumnType(typeof(long?), false)]
    LastReminder = 0x000008,
    
    /// <summary>
    /// Column holding the value of <see cref="ICalendarEventReminderMetadataData.LastReminderEventOccurrence"/> property.
    /// </summary>
    [ColumnType(typeof(long?), false)]
    LastReminderEventOccurrence = 0x000010,
    
    /// <summary>
    /// Column holding the value of <see cref="ICalendarEventReminderMetadataData.NextReminder"/> property.
    /// </summary>
    [ColumnType(typeof(long?), false)]
    NextReminder = 0x000020,
    
    /// <summary>
    /// Column holding the value of <see cref="ICalendarEventReminderMetadataData.NextReminderEventOccurrence"/> property.
    /// </summary>
    [ColumnType(typeof(long?), false)]
    NextReminderEventOccurrence = 0x000040,
}
