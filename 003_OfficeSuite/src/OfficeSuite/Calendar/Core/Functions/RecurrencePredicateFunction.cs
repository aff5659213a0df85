/*
 * Implements a scalar database function that rebuilds an event's recurrence from sixteen
 * positional column values and reports whether it passes a test defined by a subclass. Invoke
 * decodes the arguments and builds a RecurrencePattern. It asks the injected factory for a
 * recurrence, expands its occurrences inside the filter window given by the last two arguments,
 * and passes them with the overridden occurrence ids to Predicate. When the factory returns null,
 * the result is false.
 */
using System;
using System.Collections.Generic;
using OfficeSuite.Calendar.Core.Adapters.ToReccurrenceCalculations;
using OfficeSuite.Calendar.Core.Helpers;
using OfficeSuite.Calendar.Domain;
using OfficeSuite.Calendar.RecurrenceCalculations;
using OfficeSuite.Calendar.RecurrenceCalculations.Recurrences;
using OfficeSuite.Calendar.Storage.Collections;
using OfficeSuite.Organizer.Data.Functions;
using OfficeSuite.Storage.Collections;

namespace OfficeSuite.Calendar.Core.Functions
{
	/// <summary>
	/// this class is for using calendar events as an argument for other sqlite functions
	/// recurrence rule that jet encoded as arguments for a function is used for creating a recurrence and then could be used in various filters ("exists" for now)
	/// </summary>
	internal abstract class RecurrencePredicateFunction : IDbFunction
	{
		private readonly IEventToRecurrenceFactory eventToRecurrenceFactory;

		public abstract string Name { get; }

		/// <summary>
		/// Receives occurrences already limited to the filter window, plus the raw window ticks and
		/// the ids decoded from argument 13.
		/// </summary>
		protected abstract bool Predicate(
			IEnumerable<Occurrence> occurrences,
			long startTimeFilterTicks,
			long endTimeFilterTicks,
			IEnumerable<long> overridenOccurrences);

		protected RecurrencePredicateFunction(IEventToRecurrenceFactory eventToRecurrenceFactory)
		{
			this.eventToRecurrenceFactory = eventToRecurrenceFactory;
		}

		public DbFunctionType FunctionType => DbFunctionType.Scalar;

		public int ArgumentsCount => 16;

		public object Invoke(object[] args)
		{
			var hasOccurrence = false;

			// Start and end arrive as tick counts and are taken as UTC.
			var dtStart = new DateTime((long) args[0], DateTimeKind.Utc);
			var dtEnd = new DateTime((long) args[1], DateTimeKind.Utc);

			// Only the optional arguments accept DBNull; the integer arguments are unboxed
			// directly, and a DBNull there throws InvalidCastException.
			string rrUntil = args[2] is DBNull ? null : (string) args[2];
			string timeZoneId = args[3] is DBNull ? null : (string) args[3];

			var rrFrequency = (RecurrenceFrequency) (long) args[4];

			ICollection<WeekDay> rrByDay = new List<WeekDay>();
			if (args[5] != DBNull.Value)
			{
				// The text column is turned into a collection through the collection type's
				// explicit conversion from string.
				rrByDay = (SingleDayOfWeekCollection) (string) args[5];
			}

			var rrWeekStart = (DayOfWeek) (long) args[6];

			ICollection<int> rrByDayOfMonth = new List<int>();
			if (args[7] != DBNull.Value)
			{
				rrByDayOfMonth = (SingleColumnIntCollection) (string) args[7];
			}

			ICollection<int> rrByMonthOfYear = new List<int>();
			if (args[8] != DBNull.Value)
			{
				rrByMonthOfYear = (SingleColumnIntCollection) (string) args[8];
			}

			// Integer values arrive boxed as long, so they are unboxed as long before narrowing;
			// unboxing straight to int would throw.
			var rrInterval = (int) (long) args[9];
			var rrCount = (long) args[10];
			var rrMaxItems = (int) (long) args[11];

			ICollection<long> rdates = new List<long>();
			if (args[12] != DBNull.Value)
			{
				rdates = (SingleColumnLongCollection) (string) args[12];
			}

			ICollection<long> recurrenceIds = new List<long>();
			if (args[13] != DBNull.Value)
			{
				recurrenceIds = (SingleColumnLongCollection) (string) args[13];
			}

			var startTimeFilterTicks = (long) args[14];
			long endTimeFilterTicks = (long) args[15];

			var pattern = new RecurrencePattern(
				dtStart,
				dtEnd,
				rrUntil,
				timeZoneId,
				rrFrequency,
				rrByDay,
				rrWeekStart,
				rrByDayOfMonth,
				rrByMonthOfYear,
				new List<int>(),
				rrInterval,
				rrCount,
				rrMaxItems,
				rdates);

			var recurrence = eventToRecurrenceFactory.CreateRecurrence(pattern, true);

			if (recurrence != null)
			{
				// Occurrences are requested only between the two filter bounds.
				var occurrences = recurrence.GetOccurrences(
					new Period(startTimeFilterTicks),
					new Period(endTimeFilterTicks));

				hasOccurrence = Predicate(occurrences, startTimeFilterTicks, endTimeFilterTicks, recurrenceIds);
			}

			return hasOccurrence;
		}
	}
}
