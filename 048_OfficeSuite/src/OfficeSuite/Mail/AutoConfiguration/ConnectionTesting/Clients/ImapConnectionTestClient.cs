/*
 * IMAP test client that wraps an IMAP client and always reports the server as authenticatable.
 */
using MailKit.Net.Imap;

namespace OfficeSuite.Mail.AutoConfiguration.ConnectionTesting.Clients;

internal class ImapConnectionTestClient : ProtocolConnectionTestClient, IImapConnectionTestClient
{
    public ImapConnectionTestClient(IImapClient imapClient) : base(imapClient)
    {
    }

    public override bool IsAuthenticatable => true;
}
