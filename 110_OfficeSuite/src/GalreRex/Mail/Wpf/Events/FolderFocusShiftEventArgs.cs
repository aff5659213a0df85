using System.Windows;

namespace OfficeSuite.Organizer.Wpf.Events
{
	/// <summary>
	/// Describes the event data passed when a request to focus a selected folder (if any) has occured.
	/// </summary>
	public class FolderFocusShiftEventArgs : RoutedEventArgs
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="FolderFocusShiftEventArgs" /> class.
		/// </summary>
		/// <param name="routedEvent">The routed event identifier for this instance of the RoutedEventArgs class.</param>
		/// <param name="forceFocusSelected">A value specifying whether sufficient to focus an already selected folder.</param>
		public FolderFocusShiftEventArgs(RoutedEvent routedEvent, bool forceFocusSelected) : base(routedEvent)
		{
			// The setter is public, so a handler further along the route can change whether an
			// already selected folder still gets focus.
			ForceFocusSelected = forceFocusSelected;
		}

		/// <summary>
		/// Gets a value indicating whether request to focus must be carried out even if the folder is already selected.
		/// </summary>
		public bool ForceFocusSelected { get; set; }
	}
}
