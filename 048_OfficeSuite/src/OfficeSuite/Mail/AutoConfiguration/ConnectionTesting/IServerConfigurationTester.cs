/*
 * Contract for checking whether a server configuration accepts a connection; returns the result as
 * a bool.
 */
using System.Threading;
namespace OfficeSuite.Mail.AutoConfiguration.ConnectionTesting;

using System.Threading.Tasks;

public interface IServerConfigurationTester
{
    public Task<bool> TestConnect(ServerConfiguration serverConfiguration, CancellationToken cancellationToken);
}
