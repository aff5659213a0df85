/*
 * Applies one column value to a CalendarReminder entity by switching on the column and unboxing
 * the value into the matching property, refusing Id and rejecting unlisted columns.
 */
using OfficeSuite.Calendar.Storage.Entities;
using OfficeSuite.Organizer.Common.Enums;
using OfficeSuite.Organizer.Data;

namespace OfficeSuite.Calendar.Storage.Repositories;

public static class CalendarReminderEntityDataExtensions
{
	public static void Set(this CalendarReminder item, in ColumnValue<CalendarReminderColumn> value)
	{
		switch (value.Column)
		{
			case CalendarReminderColumn.Id:
				throw new InvalidOperationException("Setting CalendarReminderColumn.Id is forbidden.");
			case CalendarReminderColumn.EventId:
				item.EventId = (ulong)value.Value!;
				break;
			case CalendarReminderColumn.SyncFlag:
				item.SyncFlag = (SyncFlag)value.Value!;
				break;
			case CalendarReminderColumn.LocalVersion:
				item.LocalVersion = (ulong)value.Value!;
				break;
			case CalendarReminderColumn.Action:
				item.Action = (string?)value.Value;
				break;
			// TriggerDate and TriggerDuration are nullable, so a null value clears them instead of
			// throwing; a boxed long 0 sets TriggerDate to 0, which is not the same as null.
			case CalendarReminderColumn.TriggerDate:
				item.TriggerDate = (long?)value.Value;
				break;
			case CalendarReminderColumn.TriggerDuration:
				item.TriggerDuration = (int?)value.Value;
				break;
			case CalendarReminderColumn.Repeat:
				// Repeat is not nullable: a null value here throws NullReferenceException.
				item.Repeat = (int)value.Value!;
				break;
			case CalendarReminderColumn.Description:
				item.Description = (string?)value.Value;
				break;
			default:
				throw new NotImplementedException($"Unsupported type CalendarReminderColumn.{value.Column}");
		}
	}
}
