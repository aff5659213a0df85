/*
 * Declares an internal contract that yields alarm occurrences for one calendar event within a
 * from–to window. A Reverse variant takes the same inputs.
 */
using OfficeSuite.Calendar.RecurrenceCalculations;
using OfficeSuite.Calendar.Storage.Entities;
using System;
using System.Collections.Generic;

namespace OfficeSuite.Calendar.Core.Services
{
    interface IAlarmsCalculatorService
    {
        IEnumerable<AlarmOccurrence> GetAlarms(
            CalendarEvent calendarEvent,
            DateTime from,
            DateTime to);

        IEnumerable<AlarmOccurrence> GetAlarmsReverse(
            CalendarEvent calendarEvent,
            DateTime from,
            DateTime to);
    }
}
