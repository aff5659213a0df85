/*
 * Contract returning the mail translations configuration.
 */
using OfficeSuite.TagManager.Mail;

namespace MiraLor.TagManager.Providers.MailTranslations;

public interface IMailTranslationsConfigurationProvider
{
    MailTranslationsConfiguration GetMailTranslationsConfig();
}
