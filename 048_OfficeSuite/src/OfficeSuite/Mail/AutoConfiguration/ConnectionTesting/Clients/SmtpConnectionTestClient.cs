/*
 * SMTP test client that counts a server as authenticatable only when it advertises authentication
 * support.
 */
using MailKit.Net.Smtp;

namespace OfficeSuite.Mail.AutoConfiguration.ConnectionTesting.Clients;

internal class SmtpConnectionTestClient : ProtocolConnectionTestClient, ISmtpConnectionTestClient
{
    public SmtpConnectionTestClient(ISmtpClient smtpClient) : base(smtpClient)
    {
    }

    public override bool IsAuthenticatable
    {
        get
        {
            bool connectible = false;

            // Server should support AUTH
            if (mailService is ISmtpClient smtpClient && smtpClient.Capabilities.HasFlag(SmtpCapabilities.Authentication))
            {
                connectible = true;
            }

            return connectible;
        }
    }
}
