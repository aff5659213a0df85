/*
 * Maps each segment to the container that displays it, looked up by segment value equality.
 */
using System.Collections.Generic;

namespace OfficeSuite.Organizer.Controls.ScheduleView
{
	internal class OccurrenceSegmentMap : IOccurrenceContainerProvider
	{
		private readonly Dictionary<OccurrenceSegment, OccurrenceContainer> containers = [];

		public void Associate(OccurrenceSegment segment, OccurrenceContainer occurrenceContainer)
		{
			// Dictionary.Add throws when an equal segment is already present, so Clear is needed
			// before the same segments are associated again.
			containers.Add(segment, occurrenceContainer);
		}

		public bool TryFindOccurrenceContainerForSegment(OccurrenceSegment segment, out OccurrenceContainer occurrenceContainer)
		{
			return containers.TryGetValue(segment, out occurrenceContainer);
		}

		public void Clear()
		{
			containers.Clear();
		}
	}
}
