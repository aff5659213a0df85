/*
 * Immutable pairing of the moment an alarm fires with the start time of its event occurrence.
 */
using System;

namespace OfficeSuite.Calendar.Core
{
	public class CalendarAlarmOccurrence
	{
		public DateTime AlarmDateTime { get; }

		public DateTime EventStartDateTime { get; }

		public CalendarAlarmOccurrence (DateTime alarmDateTime, DateTime eventStartDateTime)
		{
			AlarmDateTime = alarmDateTime;
			EventStartDateTime = eventStartDateTime;
		}
	}
}
