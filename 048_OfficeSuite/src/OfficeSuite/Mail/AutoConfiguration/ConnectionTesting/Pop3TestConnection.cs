/*
 * Plugs POP3 into the shared connection-test base. Each mail service it returns is a POP3 client
 * from the injected factory, given a protocol logger created for this class name and the target
 * host. Every such service is reported as able to authenticate.
 */
using System;
using MailKit;
using MailKit.Net.Pop3;
using OfficeSuite.Mail.Common.Enums;
using OfficeSuite.Framework;

namespace OfficeSuite.Mail.AutoConfiguration.ConnectionTesting;

internal class Pop3TestConnection : TestConnectionBase
{
    private readonly Func<IProtocolLogger, IPop3Client> pop3ClientFactory;

    public Pop3TestConnection(ILogger logger, IProtocolLoggerFactory protocolLoggerFactory, IAutoConfigurationSettings autoConfigurationSettings, Func<IProtocolLogger, IPop3Client> pop3ClientFactory) : 
        base(logger, protocolLoggerFactory, autoConfigurationSettings)
    {
        this.pop3ClientFactory = pop3ClientFactory;
    }

    protected override IMailService CreateMailService(string host)
    {
        // The logger has to exist before the client because the factory's only input is that
        // logger.
        var protocolLogger = protocolLoggerFactory.Create(nameof(Pop3TestConnection), host);
        var pop3Client = pop3ClientFactory(protocolLogger);

        return pop3Client;
    }

    protected override bool IsAuthenticatable(IMailService mailService)
    {
        return true;
    }
}
