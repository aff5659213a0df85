/*
 * Maps a deserialized MailTranslationsJsonConfig onto a new MailTranslationsConfiguration, copying
 * the API key and both symbol limits unchanged and unchecked.
 */
using System;

namespace OfficeSuite.TagManager.Mail
{
    public class JsonToMailTranslationsConfigConverter
    {
        public MailTranslationsConfiguration Convert(MailTranslationsJsonConfig config)
        {
            return new MailTranslationsConfiguration(
                apiKey: config.ApiKey,
                maxSymbolsPerMail: config.MaxSymbolsPerMail,
                maxSymbolsPerUser: config.MaxSymbolsPerUser);
        }
    }
}
