/*
 * Contract for an occurrence: settable start and duration, and a read-only end.
 */
using System;

namespace GalreRex.Calendar.RecurrenceCalculations.Recurrences
{
    public interface IOccurrence
    {
        Period Start { get; set; }

        Period End { get; }

        TimeSpan Duration { get; set; }
    }
}
