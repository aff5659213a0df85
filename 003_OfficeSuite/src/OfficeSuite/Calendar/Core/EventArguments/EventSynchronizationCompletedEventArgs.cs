/*
 * Event data for a finished event sync: an optional sync date, a component id and a folder id.
 */
using System;

namespace OfficeSuite.Calendar.Core.EventArguments
{
	public class EventSynchronizationCompletedEventArgs : EventArgs
	{
		public DateTime? SyncDate { get; set; }
		public string ComponentId { get; set; }
		public ulong FolderId { get; set; }
	}
}
