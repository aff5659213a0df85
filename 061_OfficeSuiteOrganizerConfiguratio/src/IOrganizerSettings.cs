/*
 * Exposes the four settings groups through read-only properties; only the emoji group lacks change
 * notifications.
 */
namespace OfficeSuite.Organizer.Configuration
{
    public interface IOrganizerSettings
    {
        IOldGeneralSettings GeneralSettings { get; }

        IOldCalendarSettings CalendarSettings { get; }

        IOldMailSettings MailSettings { get; }

        IOldEmojiSettings EmojiSettings { get; }
    }
}
