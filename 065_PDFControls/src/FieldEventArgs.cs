using System;

namespace PDF.Controls
{
	/// <summary>
	/// Provides information about a field.
	/// </summary>
	public class FieldEventArgs : EventArgs
	{
		/// <summary>
		/// Gets the name of the field.
		/// </summary>
		public string Field { get; protected set; }

		/// <summary>
		/// Create a FieldEventArgs that provides information about a field.
		/// </summary>
		/// <param name="name">The name of the field.</param>
		public FieldEventArgs(string name) : base()
		{
			// The name is stored as given; null or empty names are not rejected here.
			this.Field = name;
		}
	}
}
