using System;

namespace OfficeSuite.Organizer.Wpf.Events
{
	/// <summary>
	/// Raised when Delete is pressed on an empty address box: the host removes that entry.
	/// </summary>
	public class CurrentItemDeletedEventArgs : EventArgs
	{
	}
}
