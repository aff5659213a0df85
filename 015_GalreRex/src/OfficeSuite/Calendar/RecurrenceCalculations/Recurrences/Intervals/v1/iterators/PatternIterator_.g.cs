using OfficeSuite.Calendar.RecurrenceCalculations.Recurrences.Intervals.v1.Data;
using OfficeSuite.Calendar.RecurrenceCalculations.Recurrences.Patterns;

namespace OfficeSuite.Calendar.RecurrenceCalculations.Recurrences.Intervals.v1.iterators
{
    internal abstract class PatternIterator<TPattern> : IPatternIterator
        where TPattern : RecurringPattern
    {
        public abstract Period GetClosestPeriod(Period start);
        public abstract Period GetFurthestOccurrenceStartDate(Period start, Period from, Period to, out long maxOccurrencesCount);
        public abstract Period GetNearestOccurrenceStartDate(Period start, Period from, out long maxOccurrencesCount);
        public abstract RecurringInterval GetRecurringInterval(Period period);
        public abstract void MoveToNextInterval(Period period);
        public abstract void MoveToPreviousInterval(Period period);

        public TPattern Pattern { get; }
        public Period ZonedStart { get; }

        protected PatternIterator(TPattern pattern)
        {
            Pattern = pattern;
            var zonedStartTicks = pattern.GetZonedStartTicks();
            ZonedStart = new Period(zonedStartTicks);
        }
    }
}
