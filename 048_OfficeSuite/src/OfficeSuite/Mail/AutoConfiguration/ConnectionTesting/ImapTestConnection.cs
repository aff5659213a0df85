/*
 * Plugs IMAP into the shared connection-test base. Each mail service it hands back is an IMAP
 * client built by the injected factory and wired to a protocol logger keyed by this class name and
 * the host. Every such service counts as able to authenticate.
 */
using System;
using MailKit;
using MailKit.Net.Imap;
using OfficeSuite.Mail.Common.Enums;
using OfficeSuite.Framework;

namespace OfficeSuite.Mail.AutoConfiguration.ConnectionTesting;

internal class ImapTestConnection : TestConnectionBase
{
    private readonly Func<IProtocolLogger, IImapClient> imapClientFactory;

    public ImapTestConnection(ILogger logger, IProtocolLoggerFactory protocolLoggerFactory, IAutoConfigurationSettings autoConfigurationSettings, Func<IProtocolLogger, IImapClient> imapClientFactory) :
        base(logger, protocolLoggerFactory, autoConfigurationSettings)
    {
        this.imapClientFactory = imapClientFactory;
    }

    protected override IMailService CreateMailService(string host)
    {
        // The logger is created first because it is the only argument the client factory takes.
        var protocolLogger = protocolLoggerFactory.Create(nameof(ImapTestConnection), host);
        var imapClient = imapClientFactory(protocolLogger);

        return imapClient;
    }

    protected override bool IsAuthenticatable(IMailService mailService)
    {
        return true;
    }
}
