/*
 * Computes when an occurrence's reminders fire and yields them as alarm occurrences, in ascending
 * order or, for the Reverse variant, descending order. Both public methods share one iterator.
 * Nothing is computed until the result is enumerated, and each enumeration recomputes the times.
 */
using OfficeSuite.Calendar.Core.Extensions;
using OfficeSuite.Calendar.RecurrenceCalculations;
using OfficeSuite.Calendar.Storage.Entities;


namespace OfficeSuite.Calendar.Core.Adapters.ToReccurrenceCalculations;

using System;
using System.Collections.Generic;
using OfficeSuite.Calendar.RecurrenceCalculations.Recurrences.Data;

internal class OccurrenceToAlarmFactory : IOccurrenceToAlarmFactory
{
    public IEnumerable<AlarmOccurrence> CreateAlarmOccurrences(Occurrence2 occurrence,
        IReadOnlyList<CalendarReminder> reminders)
    {
        return CreateAlarmOccurrencesInternal(occurrence, reminders, false);
    }

    public IEnumerable<AlarmOccurrence> CreateAlarmOccurrencesReverse(Occurrence2 occurrence,
        IReadOnlyList<CalendarReminder> reminders)
    {
        return CreateAlarmOccurrencesInternal(occurrence, reminders, true);
    }

    /// <summary>
    /// A relative trigger is added in seconds to the occurrence start and wins when both kinds are
    /// set; e.g. a start of 10:00 with TriggerDuration -900 gives 09:45. A reminder with neither
    /// value adds no time, and equal times are kept as separate entries.
    /// </summary>
    private IEnumerable<AlarmOccurrence> CreateAlarmOccurrencesInternal(Occurrence2 occurrence,
        IReadOnlyList<CalendarReminder> reminders, bool reverse)
    {
        var triggerTimes = new List<DateTime>();
        foreach (var reminder in reminders)
        {
            if (reminder.TriggerDuration.HasValue)
            {
                triggerTimes.Add(((DateTime)occurrence.Start).AddSeconds(reminder.TriggerDuration.Value));
            }
            else if (reminder.TriggerDateTime.HasValue)
            {
                triggerTimes.Add(reminder.TriggerDateTime.Value);
            }

            if (reminder.Repeat > 0)
            {
                AddRepeatedItems(reminder);
            }
        }

        // Sorting happens after all reminders are read, so the order of the reminder list does not
        // affect the output order.
        if (!reverse)
        {
            triggerTimes.Sort((a, b) => a.CompareTo(b));
        }
        else
        {
            triggerTimes.Sort((a, b) => b.CompareTo(a));
        }

        foreach (var triggerTime in triggerTimes)
        {
            yield return new AlarmOccurrence(occurrence, triggerTime);
        }
    }

    private void AddRepeatedItems(CalendarReminder reminder)
    {
    }
}
