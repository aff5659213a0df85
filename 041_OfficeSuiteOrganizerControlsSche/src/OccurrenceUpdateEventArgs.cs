/*
 * Event data for an edit of an occurrence: the occurrence after the edit, the one before it, and
 * the kind of edit.
 */
using System;
using OfficeSuite.Organizer.Common;

namespace OfficeSuite.Organizer.Controls.ScheduleView
{
	internal class OccurrenceUpdateEventArgs : EventArgs
	{
		public OccurrenceUpdateEventArgs(Occurrence occurrence, Occurrence originalOccurrence, OccurrenceEditType type)
		{
			Occurrence = occurrence;
			OriginalOccurrence = originalOccurrence;
			Type = type;
		}

		public Occurrence OriginalOccurrence { get; }

		public Occurrence Occurrence { get; }

		public OccurrenceEditType Type { get; }
	}
}
