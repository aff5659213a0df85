/*
 * Implements a scalar database function of 16 positional arguments that rebuilds an event's
 * recurrence rule from column values and expands it through the injected factory. Invoke reads the
 * arguments, builds a RecurrencePattern, gets a recurrence from the factory, and keeps only
 * occurrences up to the end ticks whose RecurrenceId is not in the overridden list. It then
 * delegates to GetResult, which subclasses implement along with Name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using OfficeSuite.Calendar.Core.Adapters.ToReccurrenceCalculations;
using OfficeSuite.Calendar.Domain;
using OfficeSuite.Calendar.RecurrenceCalculations;
using OfficeSuite.Calendar.RecurrenceCalculations.Recurrences.Data;
using OfficeSuite.Calendar.RecurrenceCalculations.Recurrences.Patterns;
using OfficeSuite.Calendar.Storage.Collections;
using OfficeSuite.Organizer.Data.Functions;
using OfficeSuite.Storage.Collections;
using OfficeSuite.Organizer.Common;
using WeekDay = OfficeSuite.Calendar.Domain.WeekDay;

namespace OfficeSuite.Calendar.Core.Functions
{
	internal abstract class RecurrenceFunction<TResult> : IDbFunction
	{
		private readonly IEventToRecurrenceFactory eventToRecurrenceFactory;

		protected RecurrenceFunction(IEventToRecurrenceFactory eventToRecurrenceFactory)
		{
			this.eventToRecurrenceFactory = eventToRecurrenceFactory;
		}

		public abstract string Name { get; }

		public DbFunctionType FunctionType => DbFunctionType.Scalar;

		public int ArgumentsCount => 16; //always 16, arguments may contain some nulls

		/// <summary>
		/// Receives a lazy sequence that is already clipped to the window and stripped of
		/// overridden ids; the overridden list is passed as well.
		/// </summary>
		protected abstract TResult GetResult(IEnumerable<Occurrence2> occurrences, long startTimeFilterTicks, long endTimeFilterTicks, IEnumerable<long> overriddenOccurrences);

		public object Invoke(object[] args)
		{
			//Arguments begin here:
			var startDateTime = new DateTime((long)args[0], DateTimeKind.Utc);
			var endDateTime = new DateTime((long)args[1], DateTimeKind.Utc);
			// Nullable text arrives as DBNull and becomes null; integers arrive as long and are
			// narrowed, so a mismatched column type throws InvalidCastException.
			var startZoneId = args[2] is DBNull ? null : (string)args[2];
			var endZoneId = args[3] is DBNull ? null : (string)args[3];
			var frequency = (RecurrenceFrequency)(long)args[4];
			ICollection<WeekDay> byDay = new List<WeekDay>();
			// Collection columns stay empty lists on DBNull; otherwise their string is converted
			// through the collection type's explicit conversion.
			if (args[5] != DBNull.Value)
			{
				byDay = (SingleDayOfWeekCollection)(string)args[5];
			}

			var weekStart = (DayOfWeek)(long)args[6];
			ICollection<int> byMonthList = new List<int>();
			if (args[7] != DBNull.Value)
			{
				byMonthList = (SingleColumnIntCollection)(string)args[7];
			}

			ICollection<int> byMonthDayList = new List<int>();
			if (args[8] != DBNull.Value)
			{
				byMonthDayList = (SingleColumnIntCollection)(string)args[8];
			}

			var interval = (int)(long)args[9];
			var until = (long)args[10];

			var recurrenceCount = (int)(long)args[11];

			ICollection<long> deletedOccurrences = new List<long>();
			if (args[12] != DBNull.Value)
			{
				deletedOccurrences = (SingleColumnLongCollection)(string)args[12];
			}

			ICollection<long> overriddenOccurrences = new List<long>();
			if (args[13] != DBNull.Value)
			{
				overriddenOccurrences = (SingleColumnLongCollection)(string)args[13];
			}

			var startTimeFilterTicks = (long)args[14];
			var endTimeFilterTicks = (long)args[15];
			//Arguments end here
			var recurrencePattern = new RecurrencePattern(startDateTime, endDateTime, startZoneId, endZoneId, frequency, byDay, weekStart, byMonthList, byMonthDayList, new List<int>(), interval, until, recurrenceCount, deletedOccurrences);
			var result = default(TResult);

			// If the factory returns null, the result stays default(TResult), which is null or
			// zero.
			var recurrence = eventToRecurrenceFactory.CreateRecurrence(recurrencePattern, true, null);

			if (recurrence != null)
			{
				// TakeWhile stops at the first occurrence that starts after the end ticks, and the
				// query runs only when GetResult enumerates it.
				var occurrences = recurrence.GetOccurrences(new(startTimeFilterTicks), new(endTimeFilterTicks))
					.TakeWhile(o => o.Start.Ticks <= endTimeFilterTicks)
					.Where(o => !overriddenOccurrences.Any(oc => oc == o.RecurrenceId))
					;

				result = GetResult(occurrences, startTimeFilterTicks, endTimeFilterTicks, overriddenOccurrences);
			}

			return result;
		}
	}
}
