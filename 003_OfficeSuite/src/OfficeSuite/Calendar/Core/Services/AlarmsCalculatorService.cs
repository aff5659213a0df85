/*
 * Produces alarm occurrences for one calendar event inside a time window, in forward or reverse
 * order. GetAlarms and GetAlarmsReverse both delegate to GetAlarmsInternal, which asks
 * GetOccurrences for the event's occurrences in the window, expands each one into alarms through
 * the occurrence-to-alarm factory using the event's reminders, and keeps only alarms whose UTC
 * time lies in the window. GetOccurrences yields the event itself when it is not recurring, or
 * expands its recurrence pattern and drops instances whose RecurrenceId is listed as overridden.
 * Both methods are iterators, so no work happens until the caller enumerates the result.
 */
using OfficeSuite.Calendar.Core.Adapters.ToReccurrenceCalculations;
using OfficeSuite.Calendar.RecurrenceCalculations;
using OfficeSuite.Calendar.RecurrenceCalculations.Recurrences.Data;
using OfficeSuite.Calendar.Domain;
using OfficeSuite.Calendar.Storage.Entities;
using OfficeSuite.Storage.Collections;
using System;
using System.Collections.Generic;
using System.Linq;

namespace OfficeSuite.Calendar.Core.Services
{
    class AlarmsCalculatorService : IAlarmsCalculatorService
    {
        private readonly IEventToRecurrenceFactory eventToRecurrenceFactory;
        private readonly IOccurrenceToAlarmFactory occurrenceToAlarmFactory;

        public AlarmsCalculatorService(
            IEventToRecurrenceFactory eventToRecurrenceFactory,
            IOccurrenceToAlarmFactory occurrenceToAlarmFactory)
        {
            this.eventToRecurrenceFactory = eventToRecurrenceFactory;
            this.occurrenceToAlarmFactory = occurrenceToAlarmFactory;
        }



        public IEnumerable<AlarmOccurrence> GetAlarms(CalendarEvent calendarEvent, DateTime from, DateTime to)
        {
            return GetAlarmsInternal(calendarEvent, from, to, false);
        }

        public IEnumerable<AlarmOccurrence> GetAlarmsReverse(CalendarEvent calendarEvent, DateTime from, DateTime to)
        {
            return GetAlarmsInternal(calendarEvent, from, to, true);
        }

        private IEnumerable<AlarmOccurrence> GetAlarmsInternal(CalendarEvent calendarEvent, DateTime from, DateTime to, bool reverse)
        {
            var occurrences = GetOccurrences(calendarEvent, from, to, reverse);


            foreach (var occurrence in occurrences)
            {
                IEnumerable<AlarmOccurrence> alarmOccurrences;
                if (!reverse)
                {
                    // The reminders are materialized again for every occurrence, so each factory
                    // call gets its own list.
                    alarmOccurrences = occurrenceToAlarmFactory.CreateAlarmOccurrences(occurrence, calendarEvent.Reminders.ToList());
                }
                else
                {
                    alarmOccurrences = occurrenceToAlarmFactory.CreateAlarmOccurrencesReverse(occurrence, calendarEvent.Reminders.ToList());
                }

                foreach (var alarmOccurrence in alarmOccurrences)
                {
                    // Both bounds are inclusive here, while the occurrence check in GetOccurrences
                    // uses strict bounds; an alarm at exactly `to` is kept.
                    if (alarmOccurrence.AlarmDateTimeUtc >= from && alarmOccurrence.AlarmDateTimeUtc <= to)
                    {
                        yield return alarmOccurrence;
                    }
                }
            }
        }

        private IEnumerable<Occurrence2> GetOccurrences(CalendarEvent calendarEvent, DateTime from, DateTime to, bool reverse)
        {
            // Every recurrence type other than Recurring is handled as a single event.
            if (calendarEvent.RecurrenceType != EventRecurrenceType.Recurring)
            {
                // Overlap test with strict bounds: for an event from 10:00 to 11:00, from = 11:00
                // gives EndDateTime > from as false, so the event is skipped.
                if (calendarEvent.StartDateTime < to && calendarEvent.EndDateTime > from)
                {
                    yield return eventToRecurrenceFactory.CreateOccurrence(calendarEvent);
                }

                // Ends the iterator so the recurrence path below is never reached for single
                // events.
                yield break;
            }
            // The set gives constant-time lookups for the overridden-instance filter below.
            HashSet<long> overriddenOccurrencesHasSet = new HashSet<long>((SingleColumnLongCollection)calendarEvent.OverridenRecurrenceIds);


            var ue = eventToRecurrenceFactory.CreateRecurrence(calendarEvent.ToRecurrencePattern(), true);

            IEnumerable<Occurrence2> localOccurrences;
            if (!reverse)
            {
                localOccurrences = ue.GetOccurrences(from, to);
            }
            else
            {
                localOccurrences = ue.GetOccurrencesReverse(from, to);
            }

            // Instances replaced by their own stored events are removed so they do not produce
            // alarms twice.
            localOccurrences = localOccurrences.Where(a => !overriddenOccurrencesHasSet.Contains(a.RecurrenceId));

            foreach (var localOccurrence in localOccurrences)
            {
                yield return localOccurrence;
            }
        }
    }
}
