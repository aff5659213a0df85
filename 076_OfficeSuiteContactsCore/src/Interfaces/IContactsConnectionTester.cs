/*
 * Tests a connection to a contacts host, either with a user name and password or with an OAuth
 * token, and returns a ConnectionTestResult asynchronously.
 */
using OfficeSuite.Contacts.Common.DataTransfer;
using System.Threading;
using System.Threading.Tasks;

namespace OfficeSuite.Contacts.Core.Interfaces;

public interface IContactsConnectionTester
{
    Task<ConnectionTestResult> TestBasicConnection(string host, string username, string password, CancellationToken cancellationToken = default);

    Task<ConnectionTestResult> TestOAuthConnection(string host, string token, CancellationToken cancellationToken = default);
}
