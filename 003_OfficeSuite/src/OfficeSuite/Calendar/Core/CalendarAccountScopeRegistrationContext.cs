#nullable enable

namespace OfficeSuite.Calendar.Core;

/// <summary>
/// Data class containing all necessary data to register a calendar account in it's scope,
/// this is consumed during the registration of calendar account providers
/// </summary>
public class CalendarAccountScopeRegistrationContext(Calendar.Common.Enums.CalendarAccountType calendarAccountType)
{
	/// <summary>
	/// Gets the calendar account type
	/// </summary>
	public Calendar.Common.Enums.CalendarAccountType CalendarAccountType { get; } = calendarAccountType;
}
