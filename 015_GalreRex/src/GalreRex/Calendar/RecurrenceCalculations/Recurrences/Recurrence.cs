/*
 * Base for every recurrence rule. Subclasses supply one cycle of intervals: the first start, the
 * step to the next one, and a jump-ahead to the range. GetRecurringIntervalsInternal yields at
 * most one cycle of intervals from the nearest point to the range start. GetOccurrences then
 * repeats that cycle by a fixed length, corrects each start for the start zone's offset changes,
 * and merges deleted and overridden occurrences in start order. A recurrence is itself an
 * Occurrence, holding the series' first start, duration and zones.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace GalreRex.Calendar.RecurrenceCalculations.Recurrences
{
	public abstract class Recurrence : Occurrence, IEnumerable<Occurrence>
	{
		public abstract long IntervalTicks { get; }

		public abstract int MaximumRecurringIntervals { get; }

		protected abstract long RecurringIntervalLength { get; }

		protected abstract RecurringInterval GetRecurringInterval(Period period);

		protected abstract void MoveToNextInterval(Period period);

		protected abstract Period GetClosestPeriod(Period start);

		public abstract Period GetNearestOccurrenceStartDate(Period start, Period from, out long maxOccurrencesCount);

		/// <summary>
		/// Must be positive, because subclasses divide by it and take remainders with it, so zero
		/// throws.
		/// </summary>
		public int Interval { get; set; }

		/// <summary>
		/// Upper bound in ticks for occurrence starts; long.MaxValue means no end.
		/// </summary>
		public long RecursUntil { get; set; } = long.MaxValue;

		public long OccurrencesCount { get; set; } = long.MaxValue;

		/// <summary>
		/// Remaining-count limit, set by GetRecurringIntervalsInternal only once it is enumerated,
		/// and read afterwards by GetOccurrences.
		/// </summary>
		private long OccurrencesCountInternal { get; set; } = long.MaxValue;

		public IReadOnlyList<long> DeletedOccurrences { get; set; } = new List<long>();

		public IReadOnlyList<Occurrence> OverridenOccurrences { get; set; } = new List<Occurrence>();

		/// <summary>
		/// Occurrences are identified by their original start ticks, matched against
		/// DeletedOccurrences and against each override's RecurrenceId.
		/// </summary>
		public bool IsRegularOccurrence(long recurrenceId)
		{
			return !DeletedOccurrences.Contains(recurrenceId) &&
				!OverridenOccurrences.Any(oc => oc.RecurrenceId == recurrenceId);
		}

		/// <summary>
		///  Maximum number of intervals that can describe occurrences in the range of [Start; max(Period)].
		///
		///  Occurrences repeat every LCM(MaximumRecurringIntervals, Interval) days. Divided by the maximum number
		///  of intervals, this gives the length of the interval for this recurring period.</summary>
		public virtual long RecurringIntervals =>
			MathUtils.LeastCommonMultiple(MaximumRecurringIntervals, Interval) / Interval;

		protected virtual void InitializeTimeZoneProperties(Period zonedStart)
		{
			return;
		}

		/// <summary>
		/// Shifts Start by its UTC offset in the start zone and hands the result to subclasses;
		/// FixedDayRecurrence derives its day calibration from it.
		/// </summary>
		private void InitializeRecurrence()
		{
			var startOffset = NodaTimeExtensions.GetUtcOffsetTicks(NodaTimeExtensions.GetStartDateTimeZone(this),
				Start.Ticks);
			var zonedStart = new Period(Start.Ticks + startOffset);
			InitializeTimeZoneProperties(zonedStart);
		}

		private IEnumerable<RecurringInterval> GetRecurringIntervalsInternal(Period from, long endTicks)
		{
			int currentRecurringInterval = 0;
			var optimizedMaxOccurrencesCount = OccurrencesCount;

			var nearestStartDate = Start;
			// When the range begins after Start, the subclass jumps to an aligned start and lowers
			// the remaining count by the occurrences skipped.
			if (from > Start)
			{
				 nearestStartDate = GetNearestOccurrenceStartDate(Start, from, out optimizedMaxOccurrencesCount);
				 var period = GetClosestPeriod(nearestStartDate);
				 var interval = GetRecurringInterval(period);
				 // Since we are iterating recurrense from nearest interval, we should manually check if
				 // the interval is behind the boundary date. Also, we should recalculate maximum
				 // possible occurrences.
				 while (interval.Start + Duration.Ticks < from.Ticks)
				 {
					 MoveToNextInterval(period);
					 optimizedMaxOccurrencesCount--;
					 interval = GetRecurringInterval(period);
				 }

				 nearestStartDate = period;
			}

			// As this is an iterator, this assignment happens only when enumeration starts.
			OccurrencesCountInternal = optimizedMaxOccurrencesCount;
			var currentPeriod = GetClosestPeriod(nearestStartDate);

			// At most RecurringIntervals periods make one repeating cycle. For example, a daily
			// rule always has one, and a monthly rule with Interval 1 has
			// MonthlyIntervalsIn400Years.
			for (int i = 0; i < RecurringIntervals; ++i)
			{
				if (!currentPeriod.IsReal)
				{
					yield break;
				}

				var interval = GetRecurringInterval(currentPeriod);
				// The pre-increment counts this interval against the remaining-occurrence limit.
				if (interval.Start > endTicks || interval.Start > RecursUntil ||
					++currentRecurringInterval > optimizedMaxOccurrencesCount)
				{
					yield break;
				}

				yield return interval;
				MoveToNextInterval(currentPeriod);
			}
		}

		/// <summary>
		/// Not an iterator, so InitializeRecurrence runs at call time, before the lazy sequence is
		/// read.
		/// </summary>
		public IEnumerable<RecurringInterval> GetRecurringIntervals(Period from, long endTicks)
		{
			InitializeRecurrence();
			return GetRecurringIntervalsInternal(from, endTicks);
		}

		public IEnumerable<RecurringInterval> GetRecurringIntervals(Period start)
		{
			return GetRecurringIntervals(start, DateTime.MaxValue.Ticks);
		}

		/// <summary>
		/// An iterator: nothing, including InitializeRecurrence, runs until enumeration begins.
		/// </summary>
		public IEnumerable<Occurrence> GetOccurrences(Period from, Period to)
		{
			InitializeRecurrence();

			var startTimeZone = NodaTimeExtensions.GetStartDateTimeZone(this);
			var endTimeZone = NodaTimeExtensions.GetEndDateTimeZone(this);
			var initialStartOffset = NodaTimeExtensions.GetUtcOffsetTicks(startTimeZone, Start.Ticks);
			var initialEndOffset = NodaTimeExtensions.GetUtcOffsetTicks(endTimeZone, Start.With(Duration).Ticks);

			var rangeStart = from;
			var rangeEnd = to;
			// For a non-UTC start zone, the range is shifted by how much the zone's offset at from
			// differs from its offset at Start. The 0 and DateTime.MaxValue tick values are kept
			// as open bounds.
			if (startTimeZone.Id != "UTC")
			{
				var dateOffset = NodaTimeExtensions.GetUtcOffsetTicks(startTimeZone, from.Ticks) - initialStartOffset;
				var fromTicks = from.Ticks != 0 && from.Ticks != DateTime.MaxValue.Ticks
					? from.Ticks + dateOffset : from.Ticks;
				var toTicks = to.Ticks != 0 && to.Ticks != DateTime.MaxValue.Ticks ? to.Ticks + dateOffset : to.Ticks;
				rangeStart = new Period(fromTicks);
				rangeEnd = new Period(toTicks);
			}

			// Overrides that overlap the range and do not start after RecursUntil, sorted by start
			// so they can be merged in order.
			var orderedExceptions = OverridenOccurrences.Where(
				oe => oe.End > from && oe.Start < to && !(oe.Start.Ticks > RecursUntil)).ToList();
			orderedExceptions.Sort((a, b) => a.Start.CompareTo(b.Start));

			// ToArray forces the lazy interval sequence so that OccurrencesCountInternal is set
			// before the next line reads it.
			var intervals = GetRecurringIntervalsInternal(rangeStart, rangeEnd.Ticks).ToArray();
			var occurrencesCountLimit = OccurrencesCountInternal;

			if (!intervals.Any())
			{
				foreach (var exception in orderedExceptions)
				{
					yield return exception;
				}

				yield break;
			}

			// This works out to MaximumRecurringIntervals times Interval divided by their LCM,
			// which is their greatest common divisor. intervalLength is therefore LCM /
			// MaximumRecurringIntervals times RecurringIntervalLength, the same product the shown
			// subclasses return as IntervalTicks. For a daily rule, that is one interval shifted
			// by Interval days per cycle.
			var maxRecurringIntervals = MaximumRecurringIntervals / RecurringIntervals;

			var optimalIntervalLength = RecurringIntervalLength / maxRecurringIntervals;
			long intervalLength = 0;
			try
			{
				// An overflow here ends the sequence before anything is returned.
				intervalLength = checked(Interval * optimalIntervalLength);
			}
			catch (OverflowException)
			{
				yield break;
			}
			
			int intervalIndex = 0;

			int occurrencesCount = 0;
			// Loops over cycles without end; it is left only through the yield break exits below.
			while (true)
			{
				foreach (var interval in intervals)
				{
					// Counted before the skip below, so occurrences ending before from still count
					// toward occurrencesCountLimit.
					occurrencesCount++;
					var ticks = 0L;
					var occurrenceDuration = Duration;
					try
					{
						var durationStartOffset= checked(interval.Start + intervalIndex * intervalLength);

						long startOffset = 0;
						if (startTimeZone.Id != "UTC")
						{
							// Offset change since Start; subtracting it keeps each start at
							// Start's local wall-clock time.
							startOffset = NodaTimeExtensions.GetUtcOffsetTicks(startTimeZone, durationStartOffset)
								- initialStartOffset;
						}

						// When the zones differ, the end zone's offset change, net of the start
						// zone's change, is taken off the duration.
						if (StartTimeZone != EndTimeZone)
						{
							var endOffset = NodaTimeExtensions.GetUtcOffsetTicks(
								endTimeZone, durationStartOffset + Duration.Ticks)
								- initialEndOffset - startOffset;
							occurrenceDuration = Duration.Subtract(TimeSpan.FromTicks(endOffset));
						}

						ticks = checked(durationStartOffset - startOffset);
					}
					catch (OverflowException)
					{
						yield break;
					}

					// Occurrences ending at or before from are skipped, but zero-duration ones
					// never are.
					if (ticks + Duration.Ticks <= from.Ticks && Duration.Ticks > 0)
					{
						continue;
					}

					// Once past the range, RecursUntil or the count limit, all remaining overrides
					// are returned before ending.
					if (ticks > to.Ticks || ticks > RecursUntil || occurrencesCount > occurrencesCountLimit)
					{
						foreach (var exception in orderedExceptions)
						{
							yield return exception;
						}

						yield break;
					}

					// A deleted start emits nothing; overrides waiting before it are held until
					// the next regular occurrence.
					if (!DeletedOccurrences.Contains(ticks))
					{
						// Iterates a copy because matched overrides are removed from the list
						// inside the loop, and emitting earlier ones first keeps the output in
						// start order.
						foreach (var exception in orderedExceptions.ToList())
						{
							if (exception.Start.Ticks < ticks)
							{
								yield return exception;
								orderedExceptions.Remove(exception);
							}
						}

						// An override whose RecurrenceId equals this start replaces it; the
						// override itself is returned from the ordered list.
						if (OverridenOccurrences.Where(e => e.RecurrenceId == ticks).FirstOrDefault() == null)
						{
							var date = new Period(ticks);
							yield return new Occurrence
							{
								Start = date,
								Duration = occurrenceDuration,
								StartTimeZone = StartTimeZone,
								EndTimeZone = EndTimeZone,
								RecurrenceId = date.Ticks,
							};
						}
					}
				}

				intervalIndex++;
			}
		}

		public IEnumerable<Occurrence> GetOccurrences()
		{
			return GetOccurrences(DateTime.MinValue, DateTime.MaxValue);
		}

		/// <summary>
		/// Enumerating a recurrence directly yields its occurrences from DateTime.MinValue to
		/// DateTime.MaxValue.
		/// </summary>
		public IEnumerator<Occurrence> GetEnumerator()
		{
			return GetOccurrences().GetEnumerator();
		}

		/// <summary>
		/// MemberwiseClone is shallow, so Start and both lists are shared with the clone.
		/// </summary>
		public Recurrence Clone()
		{
			return (Recurrence)MemberwiseClone();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}
	}
}
