/*
 * Supplies the host name the mail viewer page is loaded from; GetDomainName ignores its context
 * and returns the global MailViewerHostName setting.
 */
using OfficeSuite.Organizer.Configuration;

namespace OfficeSuite.Mail.MailViewer
{
    internal class MailViewerDomainNameProvider : IMailViewerDomainNameProvider
    {
        private readonly IGlobalSettings globalSettings;

        public MailViewerDomainNameProvider(IGlobalSettings globalSettings)
        {
            this.globalSettings = globalSettings;
        }

        public string GetDomainName(MailViewerContext context)
        {
            return globalSettings.MailViewerHostName;
        }
    }
}
