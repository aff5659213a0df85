/*
 * Routed event arguments that carry one calendar date.
 */
using System;
using System.Windows;

namespace OfficeSuite.Organizer.Controls.ScheduleView
{
	public class DateOnlyEventArgs : RoutedEventArgs
	{
		public DateOnlyEventArgs(RoutedEvent routedEvent, DateOnly date)
			: base(routedEvent)
		{
			Date = date;
		}

		public DateOnly Date { get; }
	}
}
