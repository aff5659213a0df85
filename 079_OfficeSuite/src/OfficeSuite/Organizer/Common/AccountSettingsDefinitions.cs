namespace OfficeSuite.Organizer.Common;

/// <summary>
/// The settings that every kind of account shares; the calendar, mail and contacts definitions
/// build on it. It holds the definitions that the suite's code reads from it.
/// </summary>
public class AccountSettingsDefinitions
{
}
