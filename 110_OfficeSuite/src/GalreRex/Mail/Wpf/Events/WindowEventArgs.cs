using System;
using System.Windows;

namespace OfficeSuite.Organizer.Wpf.Events
{
	/// <summary>
	/// Encapsulates window event.
	/// </summary>
	/// <seealso cref="System.EventArgs" />
	public class WindowEventArgs : EventArgs
	{
		/// <summary>
		/// Gets or sets the window.
		/// </summary>
		public Window Window { get; set; }
	}
}
