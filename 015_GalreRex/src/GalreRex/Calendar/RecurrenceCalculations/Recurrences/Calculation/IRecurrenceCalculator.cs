/*
 * Contract for computing a sequence of results from a RecurrenceInfo; the out modifier makes
 * TResult covariant.
 */
using System.Collections.Generic;
using OfficeSuite.Calendar.RecurrenceCalculations.Recurrences.Data;

namespace OfficeSuite.Calendar.RecurrenceCalculations.Recurrences.Calculation;

public interface IRecurrenceCalculator<out TResult>
{
    IEnumerable<TResult> Calculate(RecurrenceInfo recurrenceInfo);
}
