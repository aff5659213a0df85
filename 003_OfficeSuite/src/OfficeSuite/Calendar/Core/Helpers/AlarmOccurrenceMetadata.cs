/*
 * Derives, from one alarm occurrence, the alarm time in UTC, the event start the alarm refers to,
 * and the event's duration.
 */
using System;
using Ical.Net.CalendarComponents;
using Ical.Net.DataTypes;

namespace OfficeSuite.Calendar.Core.Helpers
{
	internal class AlarmOccurrenceMetadata
	{
		public AlarmOccurrenceMetadata(AlarmOccurrence alarmOccurrence)
		{
			Alarm = alarmOccurrence;

			AlarmTimeUtc = alarmOccurrence.DateTime.TimeZoneName != null
				? alarmOccurrence.DateTime.ToTimeZone(alarmOccurrence.DateTime.TimeZoneName).AsUtc
				: new DateTime(alarmOccurrence.DateTime.Value.Ticks, DateTimeKind.Unspecified);

			// Undoes the trigger offset: a trigger of -900 seconds gives AlarmTimeUtc plus 15
			// minutes, and fractional seconds are truncated.
			var alarmOffset = alarmOccurrence.Alarm?.Trigger?.Duration == null
				? AlarmTimeUtc
				: AlarmTimeUtc.AddSeconds(-(int) alarmOccurrence.Alarm.Trigger.Duration.Value.TotalSeconds);

			EventOccurrenceTimeUtc = alarmOffset;
			// Components other than CalendarEvent give zero.
			EventDuration = (alarmOccurrence.Component as CalendarEvent)?.Duration ?? TimeSpan.Zero;
		}

		public AlarmOccurrence Alarm { get; }

		public DateTime AlarmTimeUtc { get; }

		public DateTime EventOccurrenceTimeUtc { get; }

		public TimeSpan EventDuration { get; }
	}
}
