/*
 * Immutable result of a dataset comparison: three event lists built from the given sequences, plus
 * the root flags.
 */
using OfficeSuite.Calendar.Storage.Entities;
using System.Collections.Generic;

namespace OfficeSuite.Calendar.Core.Sync.Data
{
    public class DatasetComparison
    {
        public DatasetComparison(
           IEnumerable<CalendarEvent> firstNotSecond,
           IEnumerable<CalendarEvent> secondNotFirst,
           IEnumerable<CalendarEvent> existsInBoth,
           DatasetRootComparison rootState)
        {
            // Copying evaluates any deferred queries passed in, so the comparison work happens
            // here and later changes to the source datasets do not affect these lists.
            this.FirstNotSecond = new List<CalendarEvent>(firstNotSecond);
            this.SecondNotFirst = new List<CalendarEvent>(secondNotFirst);
            this.FirstNotSecond = new List<CalendarEvent>(firstNotSecond);
            this.ExistsInBoth = new List<CalendarEvent>(existsInBoth);
            this.RootState = rootState;
        }

        public IReadOnlyList<CalendarEvent> FirstNotSecond { get; }

        public IReadOnlyList<CalendarEvent> SecondNotFirst { get; }

        public IReadOnlyList<CalendarEvent> ExistsInBoth { get; }

        public DatasetRootComparison RootState { get; }
    }

}
