using System.Windows;
using OfficeSuite.Organizer.Common;

namespace OfficeSuite.Organizer.Controls.ScheduleView
{
	/// <summary>
	/// An occurrence that the view announces (created, opened for editing); a handler may cancel.
	/// </summary>
	public class OccurrenceEventArgs : CancellableEventArgs
	{
		public OccurrenceEventArgs(RoutedEvent routedEvent, Occurrence occurrence) : base(routedEvent)
		{
			Occurrence = occurrence;
		}

		public Occurrence Occurrence { get; }
	}

	/// <summary>
	/// An occurrence changed in the view, with the occurrence as it was; a handler may cancel the change.
	/// </summary>
	public class OccurrenceEditedEventArgs : OccurrenceEventArgs
	{
		public OccurrenceEditedEventArgs(RoutedEvent routedEvent, Occurrence occurrence, Occurrence originalOccurrence) : base(routedEvent, occurrence)
		{
			OriginalOccurrence = originalOccurrence;
		}

		public Occurrence OriginalOccurrence { get; }
	}
}
