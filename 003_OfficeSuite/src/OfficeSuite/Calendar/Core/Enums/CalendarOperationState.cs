/*
 * States for calendar connection, authentication and synchronization, plus None and Idle.
 */
namespace OfficeSuite.Calendar.Core.Enums;

public enum CalendarOperationState
{
	None,
	Idle,
	SyncingCalendars,
	SyncingEvents,
	AuthenticationFailed,
	Disconnected,
	Connecting,
	Connected,
	Authenticating,
	Authenticated
}
