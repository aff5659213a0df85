/*
 * Bundles the inputs a recurrence calculator needs: the pattern, interval data, the From–To
 * window, NodaTime start and end zones, a direction flag and two initial offsets.
 */
using OfficeSuite.Calendar.RecurrenceCalculations.Recurrences.Patterns;

namespace OfficeSuite.Calendar.RecurrenceCalculations.Recurrences.Data
{
    public record RecurrenceInfo(
        RecurringPattern Pattern,
        RecurrenceIntervalsData IntervalsData,
        DateTime2 From,
        DateTime2 To,
        NodaTime.DateTimeZone StartTimeZone,
        NodaTime.DateTimeZone EndTimeZone,
        bool Reverse,
        long InitialStartOffset,
        long InitialEndOffset);
}
