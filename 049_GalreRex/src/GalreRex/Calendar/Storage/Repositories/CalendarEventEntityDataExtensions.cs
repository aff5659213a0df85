/*
 * Copies a single column value into a CalendarEvent entity, one property per CalendarEventColumn
 * member, so code holding column-and-value pairs can fill or change an event without naming
 * properties. Set picks the target property by switching on the column and casts the boxed value
 * to that property's type. The cast is the only conversion, so the caller must supply values
 * already in the right runtime type. The Id column is refused, and any column missing from the
 * switch is reported as not implemented.
 */
using OfficeSuite.Calendar.Domain;
using OfficeSuite.Calendar.Storage.Entities;
using OfficeSuite.Organizer.Common.Enums;
using OfficeSuite.Organizer.Data;

namespace OfficeSuite.Calendar.Storage.Repositories;

public static class CalendarEventEntityDataExtensions
{
	/// <summary>
	/// Failures come from the unboxing rules. A null value on a non-nullable target cast with '!'
	/// throws NullReferenceException. Any boxed type other than the target's exact type, for
	/// example an int for a long column, throws InvalidCastException. String targets accept null
	/// and leave the property null.
	/// </summary>
	public static void Set(this CalendarEvent item, in ColumnValue<CalendarEventColumn> value)
	{
		switch (value.Column)
		{
			// The identifier cannot be changed through this method: a caller that includes Id
			// among its column values gets InvalidOperationException, and the entity is left
			// unchanged by this call.
			case CalendarEventColumn.Id:
				throw new InvalidOperationException("Setting CalendarEventColumn.Id is forbidden.");
			case CalendarEventColumn.RemoteId:
				item.RemoteId = (string?)value.Value;
				break;
			case CalendarEventColumn.RemoteVersionId:
				item.RemoteVersionId = (string?)value.Value;
				break;
			// Enum columns unbox only from a boxed value of that enum or of its underlying
			// integral type; a boxed value of any other type throws InvalidCastException.
			case CalendarEventColumn.SyncFlag:
				item.SyncFlag = (SyncFlag)value.Value!;
				break;
			// Unsigned columns need a boxed ulong; a boxed long of the same number, such as 5L,
			// fails the unbox with InvalidCastException.
			case CalendarEventColumn.LocalVersion:
				item.LocalVersion = (ulong)value.Value!;
				break;
			case CalendarEventColumn.FolderId:
				item.FolderId = (ulong)value.Value!;
				break;
			case CalendarEventColumn.CreationDate:
				item.CreationDate = (long)value.Value!;
				break;
			case CalendarEventColumn.StartDate:
				item.StartDate = (long)value.Value!;
				break;
			case CalendarEventColumn.StartDateTimeZoneId:
				item.StartDateTimeZoneId = (string?)value.Value;
				break;
			case CalendarEventColumn.EndDate:
				item.EndDate = (long)value.Value!;
				break;
			case CalendarEventColumn.EndDateTimeZoneId:
				item.EndDateTimeZoneId = (string?)value.Value;
				break;
			case CalendarEventColumn.RecurrenceType:
				item.RecurrenceType = (EventRecurrenceType)value.Value!;
				break;
			case CalendarEventColumn.Summary:
				item.Summary = (string?)value.Value;
				break;
			case CalendarEventColumn.Description:
				item.Description = (string?)value.Value;
				break;
			case CalendarEventColumn.Location:
				item.Location = (string?)value.Value;
				break;
			case CalendarEventColumn.Categories:
				item.Categories = (string?)value.Value;
				break;
			case CalendarEventColumn.ScheduleType:
				item.ScheduleType = (EventScheduleType)value.Value!;
				break;
			case CalendarEventColumn.Transparency:
				item.Transparency = (OfficeSuite.Organizer.Common.EventTransparency)value.Value!;
				break;
			case CalendarEventColumn.IntendedTransparency:
				item.IntendedTransparency = (OfficeSuite.Organizer.Common.EventTransparency)value.Value!;
				break;
			case CalendarEventColumn.EventStatus:
				item.EventStatus = (OfficeSuite.Organizer.Common.Enums.ParticipationStatus)value.Value!;
				break;
			case CalendarEventColumn.Duration:
				item.Duration = (long)value.Value!;
				break;
			case CalendarEventColumn.Frequency:
				item.Frequency = (RecurrenceFrequency)value.Value!;
				break;
			case CalendarEventColumn.Until:
				item.Until = (long)value.Value!;
				break;
			case CalendarEventColumn.RecurrenceCount:
				item.RecurrenceCount = (int)value.Value!;
				break;
			case CalendarEventColumn.RecurrenceInterval:
				item.RecurrenceInterval = (int)value.Value!;
				break;
			case CalendarEventColumn.BySecond:
				item.BySecond = (string?)value.Value;
				break;
			case CalendarEventColumn.ByMinute:
				item.ByMinute = (string?)value.Value;
				break;
			case CalendarEventColumn.ByHour:
				item.ByHour = (string?)value.Value;
				break;
			case CalendarEventColumn.ByDay:
				item.ByDay = (string?)value.Value;
				break;
			case CalendarEventColumn.ByMonthDay:
				item.ByMonthDay = (string?)value.Value;
				break;
			case CalendarEventColumn.ByYearDay:
				item.ByYearDay = (string?)value.Value;
				break;
			case CalendarEventColumn.ByWeekNo:
				item.ByWeekNo = (string?)value.Value;
				break;
			case CalendarEventColumn.ByMonth:
				item.ByMonth = (string?)value.Value;
				break;
			case CalendarEventColumn.BySetPos:
				item.BySetPos = (string?)value.Value;
				break;
			case CalendarEventColumn.WeekStart:
				// WeekStart uses the .NET DayOfWeek enum, so a boxed int 1 unboxes to
				// DayOfWeek.Monday.
				item.WeekStart = (DayOfWeek)value.Value!;
				break;
			case CalendarEventColumn.RecurrenceId:
				item.RecurrenceId = (long)value.Value!;
				break;
			case CalendarEventColumn.RecurrenceIdTimeZoneId:
				item.RecurrenceIdTimeZoneId = (string?)value.Value;
				break;
			case CalendarEventColumn.DeletedOcurrences:
				item.DeletedOcurrences = (string?)value.Value;
				break;
			case CalendarEventColumn.OverridenRecurrenceIds:
				item.OverridenRecurrenceIds = (string?)value.Value;
				break;
			case CalendarEventColumn.ComponentIdentifier:
				item.ComponentIdentifier = (string?)value.Value;
				break;
			case CalendarEventColumn.ComponentSequence:
				item.ComponentSequence = (int)value.Value!;
				break;
			case CalendarEventColumn.ComponentLastModified:
				item.ComponentLastModified = (long)value.Value!;
				break;
			case CalendarEventColumn.OrganizerDisplayName:
				item.OrganizerDisplayName = (string?)value.Value;
				break;
			case CalendarEventColumn.OrganizerAddress:
				item.OrganizerAddress = (string?)value.Value;
				break;
			case CalendarEventColumn.Comment:
				item.Comment = (string?)value.Value;
				break;
			case CalendarEventColumn.Priority:
				item.Priority = (int)value.Value!;
				break;
			case CalendarEventColumn.OnlineMeetingJoinUrl:
				item.OnlineMeetingJoinUrl = (string?)value.Value;
				break;
			case CalendarEventColumn.OnlineMeetingProperties:
				item.OnlineMeetingProperties = (string?)value.Value;
				break;
			case CalendarEventColumn.OnlineMeetingUpdateUrl:
				item.OnlineMeetingUpdateUrl = (string?)value.Value;
				break;
			case CalendarEventColumn.OnlineMeetingConfLink:
				item.OnlineMeetingConfLink = (string?)value.Value;
				break;
			// Reached by any column not listed above, including values outside the defined enum
			// members, and reported as NotImplementedException naming the column.
			default:
				throw new NotImplementedException($"Unsupported type CalendarEventColumn.{value.Column}");
		}
	}
}
