/*
 * Pairs a long-running task with its cancellation source and an item count, all settable by
 * callers.
 */
using System.Threading;
using System.Threading.Tasks;

namespace OfficeSuite.Organizer.Wpf.Controls.TreeView
{
	public class LongOperationContext
	{
		public Task Task { get; set; }

		public CancellationTokenSource CancellationTokenSource { get; set; }

		public int NumberOfItems { get; set; } = 0;
	}
}
