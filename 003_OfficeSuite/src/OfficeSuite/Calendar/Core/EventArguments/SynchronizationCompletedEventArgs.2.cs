/*
 * Event data that holds the previous and the new UTC sync dates, both nullable.
 */
using System;

namespace OfficeSuite.Calendar.Core.EventArguments
{
	public class SynchronizationCompletedEventArgs : EventArgs
	{
		public DateTime? PreviousSyncDateUtc { get; set; }
		public DateTime? SyncDateUtc { get; set; }
	}
}
