/*
 * Internal contract that expands one Occurrence2 and a read-only list of its reminders into alarm
 * occurrences. It is offered in a normal and a Reverse variant with identical inputs.
 */
using NodaTime;
using OfficeSuite.Calendar.Common;
using OfficeSuite.Calendar.RecurrenceCalculations;
using OfficeSuite.Calendar.RecurrenceCalculations.Recurrences.Data;
using CalendarReminder = OfficeSuite.Calendar.Storage.Entities.CalendarReminder;

namespace OfficeSuite.Calendar.Core.Adapters.ToReccurrenceCalculations;

internal interface IOccurrenceToAlarmFactory
{
    IEnumerable<AlarmOccurrence> CreateAlarmOccurrences(Occurrence2 occurrence, IReadOnlyList<CalendarReminder> reminders);
    IEnumerable<AlarmOccurrence> CreateAlarmOccurrencesReverse(Occurrence2 occurrence, IReadOnlyList<CalendarReminder> reminders);
}
