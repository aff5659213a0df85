using System;

namespace GalreRex.Mail.Wpf.Data
{
	/// <summary>
	/// Encapsulates when data is available at an offset.
	/// </summary>
	/// <typeparam name="T">Type of the data encapsulated.</typeparam>
	/// <seealso cref="System.EventArgs" />
	public class DataAvailableEventArgs<T> : EventArgs
	{
		/// <summary>
		/// Gets or sets the index offset.
		/// </summary>
		public int IndexOffset { get; set; }

		/// <summary>
		/// Gets or sets the data.
		/// </summary>
		/// <value>
		/// The data.
		/// </value>
		public T[] Data { get; set; }
	}
}
