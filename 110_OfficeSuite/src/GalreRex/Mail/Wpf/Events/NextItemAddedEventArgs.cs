using System;

namespace OfficeSuite.Organizer.Wpf.Events
{
	/// <summary>
	/// Raised when an address box commits its entry and asks the host for the next one.
	/// </summary>
	public class NextItemAddedEventArgs : EventArgs
	{
	}
}
