/*
 * Event data that carries updated alarm occurrences as a sequence, with no other fields.
 */
using System;
using System.Collections.Generic;
using OfficeSuite.Calendar.Core.Alarms;

namespace OfficeSuite.Calendar.Core.EventArguments
{
	public class CalendarAlarmsUpdatedEventArgs : EventArgs
	{
		public IEnumerable<UpdatedCalendarAlarmOccurrence> Alarms { get; set; }
	}
}
