using MiraLor.TagManager.Providers.MailTranslations;
using OfficeSuite.Organizer.Core;

namespace OfficeSuite.Organizer.Core.Interfaces;

/// <summary>
/// Gives the mail translations' configuration (API key and symbol limits) from the tag manager's
/// provider, as GraphMigrationConfigurationProvider does for the Graph migration's.
/// </summary>
class OrganizerConfigurationProvider : IOrganizerConfigurationProvider
{
    private readonly IMailTranslationsConfigurationProvider mailTranslationsConfigurationProvider;

    public OrganizerConfigurationProvider(IMailTranslationsConfigurationProvider mailTranslationsConfigurationProvider)
    {
        this.mailTranslationsConfigurationProvider = mailTranslationsConfigurationProvider;
    }

    public OrganizerMailTranslationsConfiguration GetMailTranslationsConfig()
    {
        var source = mailTranslationsConfigurationProvider.GetMailTranslationsConfig();

        return new OrganizerMailTranslationsConfiguration()
        {
            ApiKey = source.ApiKey,
            MaxSymbolsPerMail = source.MaxSymbolsPerMail,
            MaxSymbolsPerUser = source.MaxSymbolsPerUser,
        };
    }
}
