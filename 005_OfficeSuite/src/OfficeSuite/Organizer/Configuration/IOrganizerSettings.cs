/*
 * Declares the settings root as four read-only sections, one each for general, calendar, mail and
 * emoji settings.
 */
using QuareFen.Configuration;

namespace OfficeSuite.Organizer.Configuration
{
	public partial interface IOrganizerSettings
	{
		public IOldGeneralSettings GeneralSettings { get; }
		public IOldCalendarSettings CalendarSettings { get; }
		public IOldMailSettings MailSettings { get; }
		public IOldEmojiSettings EmojiSettings { get; }
	}
}
