/*
 * A read-only view of a calendar occurrence, holding its status, meeting and read-only flags, its
 * kind, a nullable attendee status, the organizer address, the owning account and the folder id.
 */
using OfficeSuite.Organizer.Common.Data;
using OfficeSuite.Organizer.Common.Enums;

namespace OfficeSuite.Organizer.Common;

public interface IOccurrence
{
    ParticipationStatus EventStatus { get; }
    bool IsMeeting { get; }
    bool IsReadOnly { get; }
    OccurrenceType OccurrenceType { get; }
    ParticipationStatusLight? AttendeeStatus { get; }
    string OrganizerAddress { get; }
    Account Account { get; }
    ulong FolderId { get; }
}
