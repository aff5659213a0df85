namespace OfficeSuite.Organizer.Wpf.EventArguments
{
	/// <summary>
	/// Encapsulates the options of window closing event.
	/// </summary>
	public class WindowClosingEventArgs
	{
		/// <summary>
		/// Gets or sets a value indicating whether to cancel close operation.
		/// </summary>
		public bool Cancel { get; set; }

		/// <summary>
		/// Gets or sets a value indicating whether to force close.
		/// </summary>
		public bool ForceClose { get; set; }
	}
}
