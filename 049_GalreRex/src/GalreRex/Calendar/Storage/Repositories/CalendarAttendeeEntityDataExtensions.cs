/*
 * Copies one column's value onto a CalendarAttendee by unboxing the boxed ColumnValue payload to
 * the exact type of the matching property. Each column is handled by its own case. The Id column
 * and any column without a case throw instead of being ignored.
 */
using OfficeSuite.Calendar.Storage.Entities;
using OfficeSuite.Organizer.Data;
using System;

namespace OfficeSuite.Calendar.Storage.Repositories;

public static class CalendarAttendeeEntityDataExtensions
{
    /// <summary>
    /// The column is chosen by value.Column. A boxed value of another type, such as an int for
    /// EventId, throws InvalidCastException, because unboxing needs the exact type.
    /// </summary>
    public static void Set(this CalendarAttendee item, in ColumnValue<CalendarAttendeeColumn> value)
    {
        switch (value.Column)
        {
            // Id is rejected here, so this setter cannot change an attendee's key.
            case CalendarAttendeeColumn.Id:
                throw new InvalidOperationException("Setting CalendarAttendeeColumn.Id is forbidden.");
            case CalendarAttendeeColumn.EventId:
                // The ! only quiets the compiler. A null Value unboxed to ulong, SyncFlag, bool or
                // int throws NullReferenceException.
                item.EventId = (ulong)value.Value!;
                break;
            case CalendarAttendeeColumn.SyncFlag:
                item.SyncFlag = (OfficeSuite.Organizer.Common.Enums.SyncFlag)value.Value!;
                break;
            case CalendarAttendeeColumn.LocalVersion:
                item.LocalVersion = (ulong)value.Value!;
                break;
            case CalendarAttendeeColumn.DisplayName:
                // Casting to string lets null through, so the text properties can be cleared.
                item.DisplayName = (string)value.Value!;
                break;
            case CalendarAttendeeColumn.Address:
                item.Address = (string)value.Value!;
                break;
            case CalendarAttendeeColumn.Type:
                item.Type = (string)value.Value!;
                break;
            case CalendarAttendeeColumn.Role:
                item.Role = (string)value.Value!;
                break;
            case CalendarAttendeeColumn.ParticipationStatus:
                item.ParticipationStatus = (string)value.Value!;
                break;
            case CalendarAttendeeColumn.DelegatedTo:
                item.DelegatedTo = (string)value.Value!;
                break;
            case CalendarAttendeeColumn.DelegatedFrom:
                item.DelegatedFrom = (string)value.Value!;
                break;
            case CalendarAttendeeColumn.Rsvp:
                item.Rsvp = (bool)value.Value!;
                break;
            case CalendarAttendeeColumn.SentBy:
                item.SentBy = (string)value.Value!;
                break;
            case CalendarAttendeeColumn.SchedulingStatus:
                item.SchedulingStatus = (string)value.Value!;
                break;
            case CalendarAttendeeColumn.SchedulerType:
                item.SchedulerType = (string)value.Value!;
                break;
            case CalendarAttendeeColumn.AttendeeOrder:
                item.AttendeeOrder = (int)value.Value!;
                break;
            // A column enum member with no case, such as one added later to the enum, ends up
            // here.
            default:
                throw new NotImplementedException($"Unsupported type CalendarAttendeeColumn.{value.Column}");
        }
    }
}
