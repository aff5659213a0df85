/*
 * Builds the incoming and outgoing connection settings for one mail host and returns them as a
 * pair. The incoming server type comes from the account type through GetServerType, while the
 * outgoing server is always Smtp. Both sides get the same SaveSent, SupportsOAuth, ExcludeFolders
 * and final true arguments, and differ only in their server address, port, security and domain
 * fields.
 */
using OfficeSuite.Mail.Common.DataTransfer;
using OfficeSuite.Mail.Common.Enums;
using OfficeSuite.Mail.Core;

public static class MailHostDataExtensions
{
    public static MailConnectionSettingsPair ToPair(this MailHostData mailHostData)
    {
        var incoming = new MailConnectionSettings(
            new MailServerSettings(mailHostData.AccountType.GetServerType(), mailHostData.IncomingServerAddress, mailHostData.IncomingServerPort, mailHostData.IncomingSecureConnection, mailHostData.IncomingServerRequiresDomain),
            mailHostData.SaveSent, mailHostData.SupportsOAuth, mailHostData.ExcludeFolders, true);
        var outgoing = new MailConnectionSettings(
            new MailServerSettings(ServerType.Smtp, mailHostData.OutgoingServerAddress, mailHostData.OutgoingServerPort, mailHostData.OutgoingSecureConnection, mailHostData.OutgoingServerRequiresDomain),
            mailHostData.SaveSent, mailHostData.SupportsOAuth, mailHostData.ExcludeFolders, true);

        return new MailConnectionSettingsPair(incoming, outgoing);
    }
}
