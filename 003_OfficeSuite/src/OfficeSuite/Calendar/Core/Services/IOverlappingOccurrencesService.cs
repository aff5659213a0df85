/*
 * Declares a query that takes an occurrence enumeration, one recurrence id, and an event's current
 * and new time info. It returns the Occurrence2 items that overlap.
 */
using OfficeSuite.Calendar.RecurrenceCalculations.Recurrences.Data;
using OfficeSuite.Calendar.RecurrenceCalculations.Recurrences.Enumeration;
using System.Collections.Generic;

namespace OfficeSuite.Calendar.Core.Services
{
    public interface IOverlappingOccurrencesService
    {
        IEnumerable<Occurrence2> GetOverlappingOccurrences(
            IOccurrenceEnumerable<Occurrence2> recurrence,
            long recurrenceId,
            EventTimeInfo currentTimeInfo,
            EventTimeInfo newTimeInfo);
    }
}
