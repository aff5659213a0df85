/*
 * Whether an action applies to one occurrence or to the series; None is 0.
 */
namespace OfficeSuite.Organizer.Wpf.Enums;

public enum RecurrenceMode
{
    None,
    Occurrence,
    Series,
}
