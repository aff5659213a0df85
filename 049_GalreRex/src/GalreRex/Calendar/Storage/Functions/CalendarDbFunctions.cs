/*
 * Holds the names of recurrence-query database functions as string constants, each one equal to
 * its own field name.
 */
namespace OfficeSuite.Calendar.Storage.Functions;

public static class CalendarDbFunctions
{
    public const string IsRecurrenceBetween = "IsRecurrenceBetween";
    public const string IsRecurrenceStartBetween = "IsRecurrenceStartBetween";
    public const string IsRecurrenceEndBetween = "IsRecurrenceEndBetween";
    public const string GetOccurrences = "GetOccurrences";
}
