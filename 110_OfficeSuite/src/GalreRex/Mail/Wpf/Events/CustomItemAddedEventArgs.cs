using System;

namespace OfficeSuite.Organizer.Wpf.Events
{
	/// <summary>
	/// Encapsulates event where custom item has been added.
	/// </summary>
	/// <seealso cref="System.EventArgs" />
	public class CustomItemAddedEventArgs : EventArgs
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="CustomItemAddedEventArgs"/> class.
		/// </summary>
		/// <param name="searchText">The search text.</param>
		public CustomItemAddedEventArgs(string searchText)
		{
			// SearchText is set only here; the private setter keeps it fixed for the life of these
			// arguments.
			SearchText = searchText;
		}

		/// <summary>
		/// Gets the search text.
		/// </summary>
		public string SearchText { get; private set; }
	}
}
