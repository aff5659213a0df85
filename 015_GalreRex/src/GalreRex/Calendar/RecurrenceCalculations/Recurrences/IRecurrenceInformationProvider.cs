using System;
using GalreRex.Calendar.RecurrenceCalculations.Recurrences.Data;
using GalreRex.Calendar.RecurrenceCalculations.Recurrences.Patterns;

namespace GalreRex.Calendar.RecurrenceCalculations.Recurrences;

public interface IRecurrenceInformationProvider
{
    /// <summary>
    /// Packs the pattern, window, direction and zone offsets into the input that
    /// IRecurrenceCalculator expects.
    /// </summary>
    RecurrenceInfo PrepareRecurrenceData(RecurringPattern pattern, DateTime from, DateTime to, bool reverse);
}
