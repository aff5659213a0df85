/*
 * Event data stamped with local DateTime.Now when the instance is constructed.
 */
using System;

namespace OfficeSuite.Calendar.Core.EventArguments
{
	public class CalendarOperationSuccessfullyExecutedEventArgs : EventArgs
	{
		public DateTime TimeOfExecution { get; private set; } = DateTime.Now;
	}
}
