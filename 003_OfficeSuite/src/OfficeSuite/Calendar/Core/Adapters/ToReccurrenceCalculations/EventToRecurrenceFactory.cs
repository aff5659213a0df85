/*
 * Turns stored calendar events and their recurrence patterns into inputs for the recurrence
 * calculations. CreateOccurrence maps one event to an occurrence with start, duration and zone
 * ids. The pattern methods convert a RecurrencePattern to a RecurringPattern and pass it to the
 * injected factory. CreateOccurrences chooses between a plain set of occurrences and a pattern
 * whose overrides are the dataset's children.
 */
using OfficeSuite.Calendar.Core.Extensions;
using OfficeSuite.Calendar.RecurrenceCalculations;
using OfficeSuite.Calendar.RecurrenceCalculations.Recurrences;
using OfficeSuite.Calendar.RecurrenceCalculations.Recurrences.Data;
using OfficeSuite.Calendar.RecurrenceCalculations.Recurrences.Enumeration;


namespace OfficeSuite.Calendar.Core.Adapters.ToReccurrenceCalculations;

using System.Collections.Generic;
using System.Linq;
using Domain;
using Storage.Entities;
using RecurrenceCalculations.Recurrences.Patterns;
using Storage.Data;

internal class EventToRecurrenceFactory : IEventToRecurrenceFactory
{
    private readonly IRecurrenceFactory recurrenceFactory;

    public EventToRecurrenceFactory(IRecurrenceFactory recurrenceFactory)
    {
        this.recurrenceFactory = recurrenceFactory;
    }

    /// <summary>
    /// Duration is end minus start, e.g. 09:00 to 10:30 gives 1 h 30 min; a zero RecurrenceId is
    /// copied as is.
    /// </summary>
    public Occurrence2 CreateOccurrence(CalendarEvent calendarEvent)
    {
        var occurrence = new Occurrence2
        {
            Start = calendarEvent.StartDateTime,
            Duration = calendarEvent.EndDateTime - calendarEvent.StartDateTime,
            StartTimeZone = calendarEvent.StartDateTimeZoneId,
            EndTimeZone = calendarEvent.EndDateTimeZoneId,
            RecurrenceId = calendarEvent.RecurrenceId,
        };

        return occurrence;
    }

    public IOccurrenceEnumerable<long> CreateSimpleRecurrence(RecurrencePattern pattern,
        bool includeDeletedOccurrences)
    {
        var recurringPattern = pattern.ToRecurringPattern(includeDeletedOccurrences);
        return recurrenceFactory.CreateSimpleRecurrence(recurringPattern);
    }

    public IOccurrenceEnumerable<Occurrence2> CreateRecurrence(RecurrencePattern pattern,
        bool includeDeletedOccurrences, IEnumerable<Occurrence2>? overriddenOccurrences = null)
    {
        var recurringPattern = pattern.ToRecurringPattern(includeDeletedOccurrences);
        // An empty override sequence is treated like null, leaving the overrides as
        // ToRecurringPattern set them.
        if (overriddenOccurrences is not null && overriddenOccurrences.Any())
        {
            recurringPattern.OverriddenOccurrences = overriddenOccurrences.ToList();
        }

        return recurrenceFactory.CreateRecurrence(recurringPattern);
    }

    /// <summary>
    /// Exactly one tuple item is non-null: the occurrences for a non-recurring dataset, or the
    /// pattern for a recurring one.
    /// </summary>
    public (IEnumerable<Occurrence2>?, RecurringPattern?) CreateOccurrences(EventDataset dataset)
    {
        if (!dataset.IsRecurrence)
        {
            // Select is lazy, so the occurrences are rebuilt each time the caller enumerates them.
            var occurrences = dataset.Children.Select(CreateOccurrence);
            return (occurrences, null);
        }

        // Deleted occurrences are included here, and every child becomes an override of the root's
        // pattern, materialised once by ToArray.
        var pattern = dataset.Root.ToRecurrencePattern().ToRecurringPattern(true);
        pattern.OverriddenOccurrences = dataset.Children
            .Select(CreateOccurrence)
            .ToArray();

        return (null, pattern);
    }
}
