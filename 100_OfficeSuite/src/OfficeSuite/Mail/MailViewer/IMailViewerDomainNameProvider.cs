/*
 * Maps a mail viewer context to a domain name.
 */
namespace OfficeSuite.Mail.MailViewer;

internal interface IMailViewerDomainNameProvider
{
    string GetDomainName(MailViewerContext context);
}
