namespace OfficeSuite.Calendar.Core;

/// <summary>
/// The user name and password of one calendar account.
/// </summary>
public interface ICalendarAccountCredentials : IAccountCredentials
{
}
