/*
 * Supplies the configuration holding mail translations for the organizer.
 */
namespace OfficeSuite.Organizer.Core.Interfaces
{
    public interface IOrganizerConfigurationProvider
    {
        OrganizerMailTranslationsConfiguration GetMailTranslationsConfig();
    }
}
