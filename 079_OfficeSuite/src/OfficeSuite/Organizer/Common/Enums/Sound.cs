/*
 * Sounds the application can play: None is zero and NewAlarm is one.
 */
namespace OfficeSuite.Organizer.Common.Enums
{
	public enum Sound
	{
		None = 0,
		NewAlarm
	}
}
