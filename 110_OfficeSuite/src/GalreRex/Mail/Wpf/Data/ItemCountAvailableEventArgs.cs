using System;

namespace GalreRex.Mail.Wpf.Data
{
	/// <summary>
	/// Encapsulates when an item count is available.
	/// </summary>
	public class ItemCountAvailableEventArgs : EventArgs
	{
		/// <summary>
		/// Gets or sets the count of items.
		/// </summary>
		public int Count { get; set; }
	}
}
