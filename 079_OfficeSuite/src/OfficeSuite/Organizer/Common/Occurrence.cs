/*
 * Immutable record describing one calendar occurrence; all sixteen properties are required, so
 * each object initializer must set every one of them. Record equality compares all of them, and
 * the account is reached only through IOccurrence, read from the OccurrenceId.
 */
using OfficeSuite.Organizer.Common.Data;
using OfficeSuite.Organizer.Common.Enums;
using OfficeSuite.Organizer.Common.Interfaces;
using System.Diagnostics;

namespace OfficeSuite.Organizer.Common;

[DebuggerDisplay("{Name}: {TimeSpan.Start}")]
public sealed record Occurrence : IHasDateTimeSpan, IOccurrence
{
    public required OccurrenceId Id { get; init; }
    public required DateTimeSpan TimeSpan { get; init; }
    public required string Name { get; init; }
    public required bool AllDayEvent { get; init; }
    public required OccurrenceType OccurrenceType { get; init; }
    public required string Location { get; init; }
    public required string OrganizerName { get; init; }
    public required string OrganizerAddress { get; init; }
    public required bool IsReadOnly { get; init; }
    public required ulong FolderId { get; init; }
    public required EventTransparency Transparency { get; init; }
    public required ParticipationStatus EventStatus { get; init; }
    public required ParticipationStatusLight? AttendeeStatus { get; init; }
    public required string Color { get; init; }
    public required bool IsMeeting { get; init; }
    public required string ComponentId { get; init; }

    /// <summary>
    /// A non-Recurring type always yields true; a Recurring one yields true only when RecurrenceId
    /// is non-zero, so RecurrenceId 0 gives false.
    /// </summary>
    public bool IsPartOfRecurrence => OccurrenceType == OccurrenceType.Recurring ? Id.RecurrenceId != default : true;

    /// <summary>
    /// Explicit implementation, so Account is visible only through an IOccurrence reference; it is
    /// taken from Id.
    /// </summary>
    Account IOccurrence.Account => Id.Account;
}
