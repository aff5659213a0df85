using System.Collections.Generic;
using GalreRex.Calendar.RecurrenceCalculations;
using GalreRex.Calendar.RecurrenceCalculations.Recurrences;
using GalreRex.Calendar.Storage.Data;
using GalreRex.Calendar.Storage.Entities;

namespace GalreRex.Calendar.Storage.Services
{
    /// <summary>
    /// Turns stored events into recurrence-calculation objects.
    /// </summary>
    public interface IEventToRecurrenceFactory
    {
        Occurrence CreateOccurrence(CalendarEvent calendarEvent);
        /// <summary>
        /// The flag controls whether deleted occurrences are kept in the built recurrence.
        /// </summary>
        Recurrence CreateRecurrence(CalendarEvent calendarEvent, bool includeDeletedOccurrences);
        IEnumerable<IOccurrence> CreateOccurrences(EventDataset dataset);
    }
}
