/*
 * Contract for finding the OccurrenceContainer that shows a given occurrence segment, returning
 * false when none is found.
 */
using System.Windows;
using System.Windows.Controls;
using OfficeSuite.Organizer.Common;

namespace OfficeSuite.Organizer.Controls.ScheduleView;

internal interface IOccurrenceContainerProvider
{
    bool TryFindOccurrenceContainerForSegment(OccurrenceSegment segment, out OccurrenceContainer occurrenceContainer);
}
