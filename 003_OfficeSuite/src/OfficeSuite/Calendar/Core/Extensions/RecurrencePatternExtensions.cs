/*
 * Converts a domain RecurrencePattern into one of the recurrence-calculation pattern classes. The
 * class is chosen by frequency and, for monthly and yearly rules, by whether ByDay has entries.
 * Every built pattern copies the interval, the start and both zone ids, and sets its duration to
 * end minus start. Missing weekday, month-day or month values fall back to the start converted
 * from UTC into the start zone. Count, until and deleted occurrences are applied only after the
 * frequency-specific object exists.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using OfficeSuite.Calendar.Domain;
using OfficeSuite.Calendar.RecurrenceCalculations;
using OfficeSuite.Calendar.RecurrenceCalculations.Recurrences.Data;
using OfficeSuite.Calendar.RecurrenceCalculations.Recurrences.Patterns;
using OfficeSuite.Organizer.Core;
using WeekDay = OfficeSuite.Calendar.RecurrenceCalculations.Recurrences.Data.WeekDay;

namespace OfficeSuite.Calendar.Core.Extensions
{
	public static class RecurrencePatternExtensions
	{
		/// <summary>
		/// Returns the pattern from CreateRecurringPattern unchanged, so the same exceptions for
		/// None and unsupported frequencies surface here.
		/// </summary>
		public static RecurringPattern ToRecurringPattern(this RecurrencePattern recurrencePattern, bool includeDeletedOccurrences)
		{
			var pattern = CreateRecurringPattern(recurrencePattern, includeDeletedOccurrences);
			return pattern;
		}

		/// <summary>
		/// Seven days map to Day, Monday to Friday to Weekday and Saturday with Sunday to
		/// WeekendDay; any other set of days takes its first day.
		/// </summary>
		private static WeekDay GetWeekDay(ICollection<OfficeSuite.Calendar.Domain.WeekDay> weekDays)
		{
			// The final fallback casts the DayOfWeek number straight to the calculation WeekDay,
			// so the pick is right only while both enums share day numbering.
			WeekDay day;
			// Distinct keeps a repeated day from counting twice: Mon, Mon, Tue, Wed, Thu has five
			// entries but four distinct weekdays, so it fails the Weekday test and yields Monday.
			// First throws on an empty set, so callers pass only non-empty ByDay lists.
			if (weekDays.Count == 7)
				day = WeekDay.Day;
			else if (weekDays.Count == 5 && weekDays.Select(d => d.DayOfWeek).Distinct().Count(d => d != DayOfWeek.Saturday && d != DayOfWeek.Sunday) == 5)
				day = WeekDay.Weekday;
			else if (weekDays.Count == 2 && weekDays.Any(d => d.DayOfWeek == DayOfWeek.Saturday) && weekDays.Any(d => d.DayOfWeek == DayOfWeek.Sunday))
				day = WeekDay.WeekendDay;
			else
				day = (WeekDay)weekDays.First().DayOfWeek;

			return day;
		}

		/// <summary>
		/// Builds the frequency-specific pattern first, then adds the limits;
		/// includeDeletedOccurrences decides whether DeletedOccurrences is assigned at all.
		/// </summary>
		private static RecurringPattern CreateRecurringPattern(RecurrencePattern pattern, bool includeDeletedOccurrences)
		{
			RecurringPattern result;
			switch (pattern.Frequency)
			{
				case RecurrenceFrequency.Secondly:
					result = new SecondlyPattern
					{
						Interval = pattern.RecurrenceInterval,
						Start = pattern.StartDateTime,
						Duration = pattern.EndDateTime - pattern.StartDateTime,
						StartTimeZone = pattern.StartDateTimeZoneId,
						EndTimeZone = pattern.EndDateTimeZoneId
					};
					break;
				case RecurrenceFrequency.Minutely:
					result = new MinutelyPattern
					{
						Interval = pattern.RecurrenceInterval,
						Start = pattern.StartDateTime,
						Duration = pattern.EndDateTime - pattern.StartDateTime,
						StartTimeZone = pattern.StartDateTimeZoneId,
						EndTimeZone = pattern.EndDateTimeZoneId
					};
					break;
				case RecurrenceFrequency.Hourly:
					result = new HourlyPattern
					{
						Interval = pattern.RecurrenceInterval,
						Start = pattern.StartDateTime,
						Duration = pattern.EndDateTime - pattern.StartDateTime,
						StartTimeZone = pattern.StartDateTimeZoneId,
						EndTimeZone = pattern.EndDateTimeZoneId
					};
					break;
				case RecurrenceFrequency.Daily:
					result = new DailyPattern
					{
						Interval = pattern.RecurrenceInterval,
						Start = pattern.StartDateTime,
						Duration = pattern.EndDateTime - pattern.StartDateTime,
						StartTimeZone = pattern.StartDateTimeZoneId,
						EndTimeZone = pattern.EndDateTimeZoneId
					};
					break;
				case RecurrenceFrequency.Weekly:
					// Without ByDay entries, the single day is the start's weekday in its own
					// zone, so a Sunday 23:00 UTC start that is Monday locally repeats on Mondays.
					var daysOfWeek = pattern.ByDay?.Any() ?? false ? pattern?.ByDay.Select(bd => bd.DayOfWeek).ToArray() : new[] { DateTimeExtensions.FromUtc(pattern.StartDateTime, pattern.StartDateTimeZoneId).DayOfWeek };
					result = new WeeklyPattern
					{
						DaysOfWeek = daysOfWeek,
						FirstDayOfWeek = pattern.WeekStart,
						Interval = pattern.RecurrenceInterval,
						Start = pattern.StartDateTime,
						Duration = pattern.EndDateTime - pattern.StartDateTime,
						StartTimeZone = pattern.StartDateTimeZoneId,
						EndTimeZone = pattern.EndDateTimeZoneId
					};
					break;
				case RecurrenceFrequency.Monthly:
					if (pattern.ByDay?.Any() ?? false)
					{
						var weekDay = pattern.ByDay.First();
						// Positive offsets become zero-based and negative ones are kept: offset 2
						// (as in the second Tuesday) gives 1, -1 (last) stays -1, and 0 gives 0.
						var modifier = weekDay.Offset > 0 ? weekDay.Offset - 1 : weekDay.Offset;

						// When the day has no offset, the first BySetPos value is converted the
						// same way, so 3 becomes 2; later positions are ignored.
						if (weekDay.Offset == 0 && (pattern.BySetPos?.Any() ?? false))
						{
							var setPos = pattern.BySetPos.FirstOrDefault();
							modifier = setPos > 0 ? setPos - 1 : setPos;
						}

						var dayOfWeek = GetWeekDay(pattern.ByDay);
						result = new MonthlyWeekDayPattern
						{
							Modifier = modifier,
							WeekDay = dayOfWeek,
							Interval = pattern.RecurrenceInterval,
							Start = pattern.StartDateTime,
							Duration = pattern.EndDateTime - pattern.StartDateTime,
							StartTimeZone = pattern.StartDateTimeZoneId,
							EndTimeZone = pattern.EndDateTimeZoneId
						};
					}
					else
					{
						// Uses the first ByMonthDay value, otherwise the local start's day, so a
						// start on the 31st repeats on day 31.
						var day = pattern.ByMonthDay?.Any() ?? false
							? pattern.ByMonthDay.First()
							: DateTimeExtensions.FromUtc(pattern.StartDateTime, pattern.StartDateTimeZoneId).Day
							;

						result = new MonthlyFixedDayPattern
						{
							Day = day,
							Interval = pattern.RecurrenceInterval,
							Start = pattern.StartDateTime,
							Duration = pattern.EndDateTime - pattern.StartDateTime,
							StartTimeZone = pattern.StartDateTimeZoneId,
							EndTimeZone = pattern.EndDateTimeZoneId
						};
					}
					break;
				case RecurrenceFrequency.Yearly:
					if (pattern.ByDay?.Any() ?? false)
					{
						var weekDay = pattern.ByDay.First();
						var modifier = weekDay.Offset > 0 ? weekDay.Offset - 1 : weekDay.Offset;

						// Takes the first ByMonth value when that list exists, else the local
						// start month; BySetPos is not consulted for yearly rules.
						var month = pattern.ByMonth?.First() ?? DateTimeExtensions.FromUtc(pattern.StartDateTime, pattern.StartDateTimeZoneId).Month;
						var dayOfWeek = GetWeekDay(pattern.ByDay);
						result = new YearlyWeekDayPattern
						{
							Month = month,
							Modifier = modifier,
							WeekDay = dayOfWeek,
							Interval = pattern.RecurrenceInterval,
							Start = pattern.StartDateTime,
							Duration = pattern.EndDateTime - pattern.StartDateTime,
							StartTimeZone = pattern.StartDateTimeZoneId,
							EndTimeZone = pattern.EndDateTimeZoneId
						};
					}
					else
					{
						var day = 0;
						var month = 0;
						// With ByMonthDay present, the first ByMonthDay and first ByMonth values
						// are paired; otherwise both come from the local start date.
						if (pattern.ByMonthDay?.Any() ?? false)
						{
							day = pattern.ByMonthDay.First();
							month = pattern.ByMonth.First();
						}
						else
						{
							var start = DateTimeExtensions.FromUtc(pattern.StartDateTime, pattern.StartDateTimeZoneId);
							day = start.Day;
							month = start.Month;
						}

						result = new YearlyFixedDayPattern
						{
							Day = day,
							Month = month,
							Interval = pattern.RecurrenceInterval,
							Start = pattern.StartDateTime,
							Duration = pattern.EndDateTime - pattern.StartDateTime,
							StartTimeZone = pattern.StartDateTimeZoneId,
							EndTimeZone = pattern.EndDateTimeZoneId
						};
					}
					break;
				case RecurrenceFrequency.None:
					throw new InvalidOperationException("Not a recurrence");
				default:
					throw new NotSupportedException($"{pattern.Frequency} is not supported yet.");
			}

			// Zero in RecurrenceCount or Until counts as not set and leaves the pattern's default
			// in place.
			if (pattern.RecurrenceCount != 0)
			{
				result.OccurrencesCount = pattern.RecurrenceCount;
			}

			if (pattern.Until != 0)
			{
				result.RecursUntil = pattern.Until;
			}

			// When requested, the list is always assigned, either as a copy or as an empty list,
			// so it is never left null here.
			if (includeDeletedOccurrences)
			{
				if (pattern.DeletedOccurrences?.Any() ?? false)
				{
					result.DeletedOccurrences = pattern.DeletedOccurrences.ToList();
				}
				else
				{
					result.DeletedOccurrences = new List<long>();
				}
			}

			return result;
		}
	}
}
