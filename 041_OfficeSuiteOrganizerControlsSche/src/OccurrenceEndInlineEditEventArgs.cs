using System.Windows;
using OfficeSuite.Organizer.Common;

namespace OfficeSuite.Organizer.Controls.ScheduleView
{
	/// <summary>
	/// The end of typing an occurrence's name in its container: the name typed and whether it is kept.
	/// </summary>
	internal class OccurrenceEndInlineEditEventArgs : RoutedEventArgs
	{
		public OccurrenceEndInlineEditEventArgs(RoutedEvent routedEvent, Occurrence occurrence, string inlineName, bool terminateEdit) : base(routedEvent)
		{
			Occurrence = occurrence;
			InlineName = inlineName;
			CommitChanges = terminateEdit;
		}

		public Occurrence Occurrence { get; }

		public string InlineName { get; }

		public bool CommitChanges { get; }
	}
}
