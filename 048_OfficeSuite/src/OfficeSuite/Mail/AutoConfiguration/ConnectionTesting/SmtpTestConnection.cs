/*
 * Plugs SMTP into the shared connection-test base. Services come from the injected client factory
 * with a protocol logger keyed by this class and the host. A service counts as able to
 * authenticate only when the SMTP server advertised an authentication capability.
 */
using System;
using MailKit;
using MailKit.Net.Smtp;
using OfficeSuite.Mail.Common.Enums;
using OfficeSuite.Framework;

namespace OfficeSuite.Mail.AutoConfiguration.ConnectionTesting;

internal class SmtpTestConnection : TestConnectionBase
{
    private readonly Func<IProtocolLogger, ISmtpClient> smtpClientFactory;

    public SmtpTestConnection(ILogger logger, IProtocolLoggerFactory protocolLoggerFactory, IAutoConfigurationSettings autoConfigurationSettings, Func<IProtocolLogger, ISmtpClient> smtpClientFactory) : 
        base(logger, protocolLoggerFactory, autoConfigurationSettings)
    {
        this.smtpClientFactory = smtpClientFactory;
    }

    protected override IMailService CreateMailService(string host)
    {
        var protocolLogger = protocolLoggerFactory.Create(nameof(SmtpTestConnection), host);
        var smtpClient = smtpClientFactory(protocolLogger);

        return smtpClient;
    }

    protected override bool IsAuthenticatable(IMailService mailService)
    {
        var isAuthenticatable = false;

        // Any service that is not an ISmtpClient falls through to false; MailKit fills
        // Capabilities from the server's EHLO reply, so the check is meaningful only on a
        // connected client.
        if(mailService is ISmtpClient smtpClient && smtpClient.Capabilities.HasFlag(SmtpCapabilities.Authentication))
        {
            isAuthenticatable = true;
        }

        return isAuthenticatable;
    }
}
