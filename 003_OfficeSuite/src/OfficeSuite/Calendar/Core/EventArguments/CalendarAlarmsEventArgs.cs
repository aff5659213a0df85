/*
 * Event data for alarm notifications: a read-only list of alarm occurrences and an IsInitial flag.
 */
using System;
using System.Collections.Generic;
using OfficeSuite.Calendar.Core.Alarms;

namespace OfficeSuite.Calendar.Core.EventArguments
{
	public class CalendarAlarmsEventArgs : EventArgs
	{
		public bool IsInitial { get; set; }
		public IReadOnlyList<Alarms.CalendarAlarmOccurrence> Alarms { get; set; }
	}
}
