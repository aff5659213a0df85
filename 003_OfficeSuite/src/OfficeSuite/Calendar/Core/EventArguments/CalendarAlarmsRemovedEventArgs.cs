/*
 * Event data that carries the identifiers of removed alarms as an enumerable sequence.
 */
using OfficeSuite.Calendar.Common.DataTransfer;
using System;
using System.Collections.Generic;

namespace OfficeSuite.Calendar.Core.EventArguments
{
	public class CalendarAlarmsRemovedEventArgs : EventArgs
	{
		public IEnumerable<CalendarAlarmIdentifier> AlarmIdentifiers { get; set; }
	}
}
