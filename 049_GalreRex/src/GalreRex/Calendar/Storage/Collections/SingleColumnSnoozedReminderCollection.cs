/*
 * Converts snoozed reminders to and from the text elements of a single-column collection. Each
 * reminder is written as "{ReminderDate,ReminderEventOccurrenceDate}" and read back by trimming
 * the braces and splitting on the comma. Casting a string stores it as SerializedValue, while
 * casting a list adds its reminders to a new collection.
 */
using System;
using System.Collections.Generic;
using OfficeSuite.Calendar.Storage.Data;
using OfficeSuite.Organizer.Common;

namespace OfficeSuite.Calendar.Storage.Collections;

public class SingleColumnSnoozedReminderCollection : SingleColumnCollection<SnoozedReminder>
{
    private const string PropertySeparator = ",";
    private const char ObjectStartChar = '{';
    private const char ObjectEndChar = '}';

    public static explicit operator SingleColumnSnoozedReminderCollection(
        string source)
    {
        return new SingleColumnSnoozedReminderCollection
        {
            SerializedValue = source
        };
    }

    public static implicit operator SingleColumnSnoozedReminderCollection(
        List<SnoozedReminder> source)
    {
        var instance = new SingleColumnSnoozedReminderCollection();
        instance.AddRange(source);

        return instance;
    }

    protected override SnoozedReminder ConvertSingleValueToRuntime(
        string rawValue)
    {
        // Example: "{100,200}" trims to "100,200" and splits into ["100","200"]. With a null
        // rawValue, rawProperties is null and the indexing below throws.
        string[] rawProperties = rawValue
            ?.Trim(ObjectStartChar, ObjectEndChar)
            .Split(new[] { PropertySeparator }, StringSplitOptions.RemoveEmptyEntries);

        return new SnoozedReminder(long.Parse(rawProperties[0]), long.Parse(rawProperties[1]));
    }

    protected override string ConvertSingleValueToPersistable(
        SnoozedReminder value)
    {
        // The field order here must match the parse order above.
        return $"{ObjectStartChar}{value.ReminderDate}{PropertySeparator}{value.ReminderEventOccurrenceDate}{ObjectEndChar}";
    }
}
