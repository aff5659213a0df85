using MailKit.Net.Smtp;
using OfficeSuite.Framework;

namespace OfficeSuite.Mail.Core.Smtp;

/// <summary>
/// Tests an SMTP server's connection and sign-in.
/// </summary>
public class SmtpConnectionTester : MailServiceConnectionTester<SmtpClient>
{
    public SmtpConnectionTester(ILogger logger) : base(logger)
    {
    }
}
