using System.Collections.Generic;
using System.Threading.Tasks;

namespace OfficeSuite.Organizer.Wpf.EventArguments
{
	/// <summary>
	/// Encapsulates the options of window closing event.
	/// </summary>
	public class WindowClosingEventArgs
	{
		private readonly List<Task> pendingOperations = new List<Task>();

		/// <summary>
		/// Gets or sets a value indicating whether to cancel close operation.
		/// </summary>
		public bool Cancel { get; set; }

		/// <summary>
		/// Gets or sets a value indicating whether to force close.
		/// </summary>
		public bool ForceClose { get; set; }

		/// <summary>
		/// Gets or sets a value indicating whether the window closes because the Windows session ends.
		/// </summary>
		public bool SessionEnding { get; set; }

		/// <summary>
		/// The operations that the window waits for, hidden, before it closes.
		/// </summary>
		public IEnumerable<Task> PendingOperations => pendingOperations;

		public void AddPendingOperation(Task operation) => pendingOperations.Add(operation);
	}
}
