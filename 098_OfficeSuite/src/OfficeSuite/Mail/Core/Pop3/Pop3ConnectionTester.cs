using MailKit.Net.Pop3;
using OfficeSuite.Framework;

namespace OfficeSuite.Mail.Core.Pop3;

/// <summary>
/// Tests a POP3 server's connection and sign-in.
/// </summary>
public class Pop3ConnectionTester : MailServiceConnectionTester<Pop3Client>
{
    public Pop3ConnectionTester(ILogger logger) : base(logger)
    {
    }
}
