using System.Diagnostics.CodeAnalysis;
using Microsoft.Exchange.WebServices.Data;

namespace OfficeSuite.Organizer.Exchange.Calendar.Services.Events.Internal
{
    /// <summary>
    /// Compares server recurrences while treating an unset first day of week as Monday.
    /// </summary>
    internal class RecurrenceComparer : IEqualityComparer<Recurrence>
    {
        private bool RecurrenceEqual(Recurrence recurrence, Recurrence recurrence2)
        {
            DayOfWeek? defaultFirstDayOfWeek;
            DayOfWeek? defaultFirstDayOfWeek2;
            Recurrence.WeeklyPattern? weeklyR1 = null;
            Recurrence.WeeklyPattern? weeklyR2 = null;


            defaultFirstDayOfWeek = null;
            defaultFirstDayOfWeek2 = null;
            // A written first day of week cannot be unset again, so an unset pattern is left as it
            // is: a pattern with its own first day of week must be Monday to match it, takes the
            // unset pattern's value for the comparison and gets Monday back afterwards, so the
            // caller's patterns keep their original state.
            if ((weeklyR1 = recurrence as Recurrence.WeeklyPattern) is not null && weeklyR1.HasFirstDayOfWeek
                && (weeklyR2 = recurrence2 as Recurrence.WeeklyPattern) is not null && !weeklyR2.HasFirstDayOfWeek)
            {
                if (weeklyR1.FirstDayOfWeek != DayOfWeek.Monday)
                    return false;
                defaultFirstDayOfWeek = weeklyR1.FirstDayOfWeek;
                weeklyR1.FirstDayOfWeek = weeklyR2.FirstDayOfWeek;
            }
            if ((weeklyR2 = recurrence2 as Recurrence.WeeklyPattern) is not null && weeklyR2.HasFirstDayOfWeek
                && (weeklyR1 = recurrence as Recurrence.WeeklyPattern) is not null && !weeklyR1.HasFirstDayOfWeek)
            {
                if (weeklyR2.FirstDayOfWeek != DayOfWeek.Monday)
                    return false;
                defaultFirstDayOfWeek2 = weeklyR2.FirstDayOfWeek;
                weeklyR2.FirstDayOfWeek = weeklyR1.FirstDayOfWeek;
            }
            var result = recurrence.IsSame(recurrence2);

            if (weeklyR1 is not null && defaultFirstDayOfWeek is not null)
                weeklyR1.FirstDayOfWeek = defaultFirstDayOfWeek.Value;
            if (weeklyR2 is not null && defaultFirstDayOfWeek2 is not null)
                weeklyR2.FirstDayOfWeek = defaultFirstDayOfWeek2.Value;

            return result;
        }

        public bool Equals(Recurrence x, Recurrence y)
        {
            return RecurrenceEqual(x, y);
        }

        /// <summary>
        /// Returns a constant hash so that recurrences Equals reports as equal always share a hash.
        /// </summary>
        public int GetHashCode([DisallowNull] Recurrence obj)
        {
            return 0;
        }
    }
}
