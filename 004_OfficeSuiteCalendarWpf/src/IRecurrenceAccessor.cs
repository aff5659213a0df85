/*
 * Contract for testing whether a given date falls within a recurrence.
 */
using System;

namespace OfficeSuite.Calendar.Wpf
{
    public interface IRecurrenceAccessor
    {
        bool ContainsDate(DateTime date);
    }
}
