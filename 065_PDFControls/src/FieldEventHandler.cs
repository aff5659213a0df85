using System;

namespace PDF.Controls
{
	/// <summary>
	/// EventHandler for a FieldEventArgs.
	/// </summary>
	public delegate void FieldEventHandler(object sender, FieldEventArgs e);
}
