/*
 * Compares two event datasets by the RecurrenceId of their children and records which datasets
 * have a root as flags.
 */
using OfficeSuite.Calendar.Storage.Data;
using OfficeSuite.Calendar.Storage.Entities;
using System.Linq;

namespace OfficeSuite.Calendar.Core.Sync.Data
{
    public class DatasetComparer
    {
        public DatasetComparison Compare(EventDataset first, EventDataset second)
        {
            // Deferred queries, checked pair by pair, so the cost grows with the product of both
            // child counts and is paid when the result is enumerated.
            var firstNotSecond = first.Children.Where(c => !second.Children.Any(oc => c.RecurrenceId == oc.RecurrenceId));
            var secondNotFirst = second.Children.Where(c => !first.Children.Any(oc => c.RecurrenceId == oc.RecurrenceId));
            // Holds the instances from the first dataset, not their counterparts in the second.
            var existsInBoth = first.Children.Except(firstNotSecond);
            DatasetRootComparison rootComparisonState = DatasetRootComparison.Rootless;
            if (first.HasRoot)
            {
                rootComparisonState |= DatasetRootComparison.RootInFirst;
            }
            if (second.HasRoot)
            {
                rootComparisonState |= DatasetRootComparison.RootInSecond;

                // Any() guards Max, which throws on an empty sequence. Example: first's highest
                // ComponentSequence 3 and second's root at 5 sets RootRescheduling; 5 against 5
                // does not.
                if (first.Any() && first.Max(e => e.ComponentSequence) < second.Root.ComponentSequence)
                {
                    rootComparisonState |= DatasetRootComparison.RootRescheduling;
                }
            }

            return new DatasetComparison(firstNotSecond, secondNotFirst, existsInBoth, rootComparisonState);
        }
    }
}
