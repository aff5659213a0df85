namespace OfficeSuite.Calendar.Core.Messages;

/// <summary>
/// Raised by a calendar account when an event dataset has been stored; the base message carries
/// the dataset and its account.
/// </summary>
public class CalendarEventDatasetCreatedAction : CalendarEventDatasetAction
{
}
