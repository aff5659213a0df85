using System;
using System.Linq;
using Ical.Net.CalendarComponents;
using Ical.Net.DataTypes;

namespace OfficeSuite.Calendar.Core.Helpers
{
	/// <summary>
	/// Builds the search windows used to expand an event's occurrences and alarms; every window
	/// goes through GetDefaultPeriod, which also edits the passed event in place.
	/// </summary>
	internal class CalDateTimeHelper
	{
		public static DateTimePeriod GetDefaultPeriodForCalculatingOccurrenceBelongsToRecurrence(
			CalendarEvent calNetEvent,
			long recurrenceId)
		{
			// The recurrence id is read as UTC ticks of the occurrence start, so the window spans
			// two seconds around it, e.g. 10:00:00 gives 09:59:59 to 10:00:01.
			var occurrenceStartUtc = new DateTime(recurrenceId, DateTimeKind.Utc);
			var startDateForSearch = occurrenceStartUtc.AddSeconds(-1);
			var endDateForSearch = occurrenceStartUtc.AddSeconds(1);

			return GetDefaultPeriod(calNetEvent, startDateForSearch, endDateForSearch);
		}

		public static DateTimePeriod GetDefaultPeriodForCalculatingNextReminder(
			CalendarEvent calNetEvent,
			DateTime utcNow)
		{
			var startDateTimeUtc = utcNow;
			var endDateTimeUtc = utcNow.AddYears(10);

			return GetDefaultPeriod(calNetEvent, startDateTimeUtc, endDateTimeUtc);
		}

		public static DateTimePeriod GetDefaultPeriodForCalculatingLastReminder(
			CalendarEvent calNetEvent,
			DateTime utcNow)
		{
			// Preceding alarms carry negative trigger durations, so Min picks the earliest one;
			// with none it is zero and the window ends at utcNow.
			var latestPrecedingAlarm = calNetEvent.Alarms.Where(a => a.Trigger?.Duration.HasValue == true)
				.Min(a => a.Trigger.Duration) ?? TimeSpan.Zero;

			var startDateTimeUtc = utcNow.AddYears(-10);

			// Extends the end by the largest lead time, e.g. a -15 minute trigger moves it 900
			// seconds past now, so alarms already due for upcoming events are included.
			var endDateTimeUtc =
				utcNow.AddSeconds((int)(Math.Abs(latestPrecedingAlarm.TotalSeconds)));
			
			return GetDefaultPeriod(calNetEvent, startDateTimeUtc, endDateTimeUtc);
		}

		public static DateTimePeriod GetDefaultPeriod(
			CalendarEvent calNetEvent,
			DateTime startDateTimeUtc,
			DateTime endDateTimeUtc)
		{
			IDateTime periodStartDateTime = new CalDateTime(startDateTimeUtc);
			
			if (calNetEvent.DtStart.TimeZoneName != null)
			{
				periodStartDateTime =
					periodStartDateTime.ToTimeZone(calNetEvent.DtStart.TimeZoneName);
			}
			else
			{
				// Mutates the caller's event: floating start times are forced to carry a time
				// part.
				calNetEvent.DtStart.HasTime = true;
				
				/// Timezones like this "Unspecified Timezone Name" can be specified as
				/// "TZID=Unspecified Timezone Name:20210920T140000"
				/// Microsoft sends this if user set event in nested outlook calendar, ex: Target calendar/appointments/June
				/// These TZIDs are not recognized by OlFp and when user modifies such events undesired timezone can be added. 
				/// if this timeZone is not set and date time is like this "20210920T140000"
				/// This will make all occurrences show correct time.
				if (string.IsNullOrEmpty(calNetEvent.DtStart.TimeZoneName) &&
				    string.IsNullOrEmpty(calNetEvent.DtEnd?.TimeZoneName))
				{
					// With no zone on either end, the start drops back to one second before
					// midnight of its date, so occurrences earlier that day are not cut off.
					periodStartDateTime = new CalDateTime(periodStartDateTime.Date.AddSeconds(-1));
				}
			}
			
			IDateTime periodEndDateTime = new CalDateTime(endDateTimeUtc);
			// Fills a missing end from start plus duration, again changing the event itself.
			if (calNetEvent.DtEnd == null)
				calNetEvent.DtEnd = calNetEvent.DtStart.Add(calNetEvent.Duration);
			if (calNetEvent.DtEnd.TimeZoneName != null)
			{
				periodEndDateTime =
					periodEndDateTime.ToTimeZone(calNetEvent.DtEnd.TimeZoneName);
			}
			else
			{
				calNetEvent.DtEnd.HasTime = true;
			}

			if (calNetEvent.RecurrenceRules != null)
			{
				foreach (var rule in calNetEvent.RecurrenceRules)
				{
					// A UTC UNTIL is shifted into the start's zone so it compares against local
					// occurrence times; default means no UNTIL and is left alone.
					if (rule.Until != default && rule.Until.Kind == DateTimeKind.Utc)
					{
						rule.Until = rule.Until.FromUtc(calNetEvent.DtStart.TimeZoneName);
					}
				}
			}
			
			return new DateTimePeriod
			{
				Start = periodStartDateTime,
				End = periodEndDateTime,
			};
		}
	}
}
