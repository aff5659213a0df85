using System.Collections.Generic;
using System.Threading.Tasks;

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

		/// <summary>
		/// Whether the window closes because the user's session ends.
		/// </summary>
		public bool SessionEnding { get; set; }

		private readonly List<Task> pendingOperations = new List<Task>();

		/// <summary>
		/// What the handlers still do before the window may close (a save, a send); the window waits for them.
		/// </summary>
		public IEnumerable<Task> PendingOperations => pendingOperations;

		public void AddPendingOperation(Task operation) => pendingOperations.Add(operation);
	}
}
