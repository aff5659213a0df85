using System;
using System.Collections.Generic;

namespace OfficeSuite.Organizer.Wpf.Events
{
	/// <summary>
	/// Raised when one entry of an address box yields further addresses (typed or pasted with
	/// separators): the addresses after the first, for the host to add as entries of their own.
	/// </summary>
	public class MultipleItemsAddedEventArgs : EventArgs
	{
		public MultipleItemsAddedEventArgs(IEnumerable<string> items)
		{
			Items = items;
		}

		public IEnumerable<string> Items { get; }
	}
}
