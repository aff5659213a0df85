/*
 * Contract for handing out new long identifiers for occurrences.
 */
namespace OfficeSuite.Organizer.Controls.ScheduleView;

internal interface IOccurrenceIdGenerator
{
    long GetNewOccurrenceId();
}
