/*
 * Contract for a single connection attempt against a server configuration, reporting success as a
 * bool.
 */
using System.Threading;
namespace OfficeSuite.Mail.AutoConfiguration.ConnectionTesting;

using System.Threading.Tasks;

internal interface ITestConnection
{
    Task<bool> TryConnect(ServerConfiguration serverConfiguration, CancellationToken cancellationToken);
}
