/*
 * Holds per-mail and per-user symbol limits and an API key.
 */
namespace OfficeSuite.Organizer.Core
{
    public class OrganizerMailTranslationsConfiguration
    {
        public int MaxSymbolsPerMail { get; set; }
        public int MaxSymbolsPerUser { get; set; }
        public string ApiKey { get; set; }
 
    }
}
