/*
 * Routed event data that names the occurrence container the event concerns, fixed at construction.
 */
using System.Windows;

namespace OfficeSuite.Organizer.Controls.ScheduleView
{
	internal class OccurrenceRoutedEventArgs : RoutedEventArgs
	{
		public OccurrenceRoutedEventArgs(RoutedEvent routedEvent, OccurrenceContainer occurrenceContainer) : base(routedEvent)
		{
			OccurrenceContainer = occurrenceContainer;
		}

		public OccurrenceContainer OccurrenceContainer { get; }
	}
}
