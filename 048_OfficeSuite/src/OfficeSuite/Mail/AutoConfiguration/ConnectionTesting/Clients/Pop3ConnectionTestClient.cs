/*
 * POP3 test client that wraps a POP3 client and always reports the server as authenticatable.
 */
using MailKit.Net.Pop3;

namespace OfficeSuite.Mail.AutoConfiguration.ConnectionTesting.Clients;

internal class Pop3ConnectionTestClient : ProtocolConnectionTestClient, IPop3ConnectionTestClient
{
    public Pop3ConnectionTestClient(IPop3Client pop3Client) : base(pop3Client)
    {
    }

    public override bool IsAuthenticatable => true;
}
