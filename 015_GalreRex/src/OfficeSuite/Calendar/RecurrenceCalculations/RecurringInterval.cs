namespace OfficeSuite.Calendar.RecurrenceCalculations;

/// <summary>
/// A recurring interval, given by its start and length in ticks.
/// </summary>
public class RecurringInterval
{
    /// <summary>Gets or sets the start tick value for the interval.</summary>
    public long Start { get; set; }

    /// <summary>Gets or sets the length tick value for the interval.</summary>
    public long Length { get; set; }
}
