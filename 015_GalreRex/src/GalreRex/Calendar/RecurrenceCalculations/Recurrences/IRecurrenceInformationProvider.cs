/*
 * Contract that assembles a RecurrenceInfo from a pattern, a from–to window and a reverse flag.
 */
using System;
using OfficeSuite.Calendar.RecurrenceCalculations.Recurrences.Data;
using OfficeSuite.Calendar.RecurrenceCalculations.Recurrences.Patterns;

namespace OfficeSuite.Calendar.RecurrenceCalculations.Recurrences;

public interface IRecurrenceInformationProvider
{
    RecurrenceInfo PrepareRecurrenceData(RecurringPattern pattern, DateTime from, DateTime to, bool reverse);
}
