/*
 * Exposes one recurring pattern as sequences of calculator results. Every public query funnels
 * into GetOccurrencesInternal, which asks the information provider to prepare a RecurrenceInfo for
 * the given window and direction and then passes it to the calculator. Nothing is cached between
 * calls, so each query prepares its data again. The queries without arguments span
 * DateTime2.MinValue to MaxValue, and a plain foreach runs forward over that full range.
 */
using System.Collections.Generic;
using OfficeSuite.Calendar.RecurrenceCalculations.Recurrences.Calculation;
using OfficeSuite.Calendar.RecurrenceCalculations.Recurrences.Data;
using OfficeSuite.Calendar.RecurrenceCalculations.Recurrences.Patterns;
using System.Collections;

namespace OfficeSuite.Calendar.RecurrenceCalculations.Recurrences.Enumeration
{
    internal class OccurrenceEnumerable<TResult> : IOccurrenceEnumerable<TResult>
    {
        private readonly IRecurrenceInformationProvider informationProvider;
        private readonly IRecurrenceCalculator<TResult> calculator;
        private readonly RecurringPattern pattern;

        public OccurrenceEnumerable(
            IRecurrenceInformationProvider informationProvider,
            IRecurrenceCalculator<TResult> calculator,
            RecurringPattern pattern)
        {
            this.informationProvider = informationProvider;
            this.calculator = calculator;
            this.pattern = pattern;
        }

        /// <summary>
        /// This is not an iterator method, so the provider's preparation runs at call time rather
        /// than on first enumeration. Any deferral of the actual computation depends on the
        /// calculator.
        /// </summary>
        private IEnumerable<TResult> GetOccurrencesInternal( DateTime2 from, DateTime2 to, bool reverse)
        {
            RecurrenceInfo recurrenceData = informationProvider.PrepareRecurrenceData(pattern, from, to, reverse);

            return calculator.Calculate(recurrenceData);
        }

        public IEnumerable<TResult> GetOccurrences(DateTime2 from, DateTime2 to)
        {
            return GetOccurrencesInternal(from, to, reverse: false);
        }

        public IEnumerable<TResult> GetOccurrences()
        {
            return GetOccurrencesInternal(DateTime2.MinValue, DateTime2.MaxValue, reverse: false);
        }

        public IEnumerable<TResult> GetOccurrencesReverse(DateTime2 from, DateTime2 to)
        {
            // The window stays in from-to order; only the reverse flag tells the provider and
            // calculator to walk it backwards.
            return GetOccurrencesInternal(from, to, reverse: true);

        }

        public IEnumerable<TResult> GetOccurrencesReverse()
        {
            return GetOccurrencesInternal(DateTime2.MinValue, DateTime2.MaxValue, reverse: true);
        }

        public IEnumerator<TResult> GetEnumerator()
        {
            return GetOccurrences().GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
