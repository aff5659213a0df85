/*
 * Kinds of search-index change: whole-event insert or delete, single text-field updates, and
 * attendee edits.
 */
namespace OfficeSuite.Calendar.Core.Enums;

public enum IndexOperationType
{
    Insert,
    Delete,
    Summary,
    Description,
    Location,
    OrganizerDisplayName,
    OrganizerAddress,
    InsertAttendee,
    DeleteAttendee,
    UpdateAttendeeAddress,
    UpdateAttendeeDisplayName
}
