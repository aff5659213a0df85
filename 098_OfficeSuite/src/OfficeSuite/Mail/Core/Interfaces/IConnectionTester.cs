/*
 * Tests mail server settings in two steps: connect only, and connect with a username and password.
 * Each step returns a ConnectionTestResult and takes certificates to ignore plus a cancellation
 * token.
 */
using OfficeSuite.Mail.Common.DataTransfer;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Threading;

namespace OfficeSuite.Mail.Core.Interfaces;

public interface IConnectionTester
{
    Task<ConnectionTestResult> TestConnectAsync(MailConnectionSettings connSettings, IEnumerable<string> ignoredCertificates, CancellationToken cancellationToken);

    Task<ConnectionTestResult> TestAuthenticateAsync(MailConnectionSettings connSettings, string username, string password, IEnumerable<string> ignoredCertificates, CancellationToken cancellationToken);
}
