/*
 * Reduces each computed occurrence to its start ticks, ignoring both duration and recurrence info.
 */
using System;
using OfficeSuite.Calendar.RecurrenceCalculations.Recurrences.Data;

namespace OfficeSuite.Calendar.RecurrenceCalculations.Recurrences.Calculation;

class SimpleRecurrenceCalculator : RecurrenceCalculatorBase<long>
{
    protected override long GetResult(long ticks, TimeSpan duration, RecurrenceInfo info) => ticks;
}
