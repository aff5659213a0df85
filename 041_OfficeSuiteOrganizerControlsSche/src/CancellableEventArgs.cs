/*
 * Routed event arguments carrying a Cancel flag that handlers can set and whoever raised the event
 * can read.
 */
using System.Windows;

namespace OfficeSuite.Organizer.Controls.ScheduleView
{
	public class CancellableEventArgs : RoutedEventArgs
	{
		public CancellableEventArgs(RoutedEvent routedEvent) : base(routedEvent)
		{
		}

		/// <summary>
		/// Created once per args instance, so every handler sees and changes the same flag.
		/// </summary>
		public CancellableData Data { get; } = new CancellableData();
	}

	public class CancellableData
	{
		public bool Cancel { get; set; }
	}
}
