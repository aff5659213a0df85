/*
 * Copies one column's value onto a CalendarEventReminderMetadata by casting the boxed payload to
 * the property's type. Id and any unknown column throw rather than being skipped.
 */
using OfficeSuite.Calendar.Storage.Entities;
using OfficeSuite.Organizer.Data;
using System;

namespace OfficeSuite.Calendar.Storage.Repositories;

public static class CalendarEventReminderMetadataEntityDataExtensions
{
    public static void Set(this CalendarEventReminderMetadata item, in ColumnValue<CalendarEventReminderMetadataColumn> value)
    {
        switch (value.Column)
        {
            // Id is rejected, so the metadata row's key cannot be changed this way.
            case CalendarEventReminderMetadataColumn.Id:
                throw new InvalidOperationException("Setting CalendarEventReminderMetadataColumn.Id is forbidden.");
            case CalendarEventReminderMetadataColumn.ComponentIdentifier:
                // Casting to string lets null through.
                item.ComponentIdentifier = (string)value.Value!;
                break;
            case CalendarEventReminderMetadataColumn.SnoozedReminders:
                item.SnoozedReminders = (string)value.Value!;
                break;
            case CalendarEventReminderMetadataColumn.LastReminder:
                // Casting to long? accepts both a boxed long and null, so reminder times can be
                // cleared. Any other boxed type, such as an int, throws InvalidCastException.
                item.LastReminder = (long?)value.Value!;
                break;
            case CalendarEventReminderMetadataColumn.LastReminderEventOccurrence:
                item.LastReminderEventOccurrence = (long?)value.Value!;
                break;
            case CalendarEventReminderMetadataColumn.NextReminder:
                item.NextReminder = (long?)value.Value!;
                break;
            case CalendarEventReminderMetadataColumn.NextReminderEventOccurrence:
                item.NextReminderEventOccurrence = (long?)value.Value!;
                break;
            default:
                throw new NotImplementedException($"Unsupported type CalendarEventReminderMetadataColumn.{value.Column}");
        }
    }
}
