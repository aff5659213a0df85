/*
 * Contract for turning stored events into recurrence-calculation objects: one occurrence, one
 * recurrence optionally including deleted occurrences, or many occurrences from a dataset.
 */
using System.Collections.Generic;
using OfficeSuite.Calendar.RecurrenceCalculations;
using OfficeSuite.Calendar.RecurrenceCalculations.Recurrences;
using OfficeSuite.Calendar.Storage.Data;
using OfficeSuite.Calendar.Storage.Entities;

namespace OfficeSuite.Calendar.Storage.Services
{
    public interface IEventToRecurrenceFactory
    {
        Occurrence CreateOccurrence(CalendarEvent calendarEvent);
        Recurrence CreateRecurrence(CalendarEvent calendarEvent, bool includeDeletedOccurrences);
        IEnumerable<IOccurrence> CreateOccurrences(EventDataset dataset);
    }
}
