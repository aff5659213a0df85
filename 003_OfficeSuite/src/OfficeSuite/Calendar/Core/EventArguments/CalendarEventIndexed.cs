/*
 * Event data that lists index operations, each pairing an unsigned event id with the kind of index
 * operation applied to it.
 */
using OfficeSuite.Calendar.Core.Enums;
using System;
using System.Collections.Generic;

namespace OfficeSuite.Calendar.Core.EventArguments
{
	public class CalendarEventIndexedData
	{
		public ulong EventId { get; set; }

		public IndexOperationType OperationType { get; set; }
	}

	public class CalendarEventIndexedEventArgs : EventArgs
	{
		/// <summary>
		/// Index operations performed on events.
		/// </summary>
		public IEnumerable<CalendarEventIndexedData> IndexOperations { get; set; }
	}
}
