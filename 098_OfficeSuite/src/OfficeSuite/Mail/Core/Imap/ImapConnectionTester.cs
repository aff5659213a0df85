using MailKit.Net.Imap;
using OfficeSuite.Framework;

namespace OfficeSuite.Mail.Core.Imap;

/// <summary>
/// Tests an IMAP server's connection and sign-in.
/// </summary>
public class ImapConnectionTester : MailServiceConnectionTester<ImapClient>
{
    public ImapConnectionTester(ILogger logger) : base(logger)
    {
    }
}
