/*
 * Holds one calendar item's account, ids, times, display fields, organizer and status as an
 * immutable record, and renders it as text naming the subject and the local dates it falls on.
 */
using OfficeSuite.Organizer.Common;
using OfficeSuite.Organizer.Common.Data;
using OfficeSuite.Organizer.Common.Enums;
using OfficeSuite.Calendar.Domain;
using OfficeSuite.Organizer.Core;

namespace OfficeSuite.Calendar.Storage.Entities;

public record OccurrenceInfo(
    Account Account,
    ulong Id,
    ulong FolderId,
    long RecurrenceId,
    DateTime Start,
    DateTime End,
    string StartTimeZone,
    string EndTimeZone,
    string Summary,
    string Location,
    EventRecurrenceType RecurrenceType,
    string OrganizerName,
    string OrganizerAddress,
    bool IsReadOnly,
    EventTransparency Transparency,
    ParticipationStatus EventStatus,
    ParticipationStatusLight? AttendeeStatus,
    string Color,
    bool IsMeeting,
    string ComponentId,
    IEnumerable<long> Occurrences)
{
    public override string ToString()
    {
        string occurrence;

        // A null Summary falls back to the organizer name, but an empty Summary is kept as it is.
        string subject = Summary ?? OrganizerName;
        if (RecurrenceType == EventRecurrenceType.Recurring)
        {
            // Each entry in Occurrences is read as UTC ticks and shown as a local short date, so
            // two occurrences give "date1, date2".
            occurrence = string.Join(", ", Occurrences.Select(x => new DateTime(x, DateTimeKind.Utc).FromUtcToLocalTimeZone().ToShortDateString()));
        }
        else
        {
            // Start is treated as UTC and converted to the local zone.
            occurrence = Start.FromUtcToLocalTimeZone().ToShortDateString();
        }
        return $"{subject} at {occurrence}";
    }
}
