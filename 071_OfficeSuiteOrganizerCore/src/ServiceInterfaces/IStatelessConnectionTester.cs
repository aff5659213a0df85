/*
 * Declares one cancellable asynchronous connect call whose only input is its token.
 */
using System.Threading;
using System.Threading.Tasks;

namespace OfficeSuite.Organizer.Core.ServiceInterfaces
{
    public interface IStatelessConnectionTester
    {
        Task ConnectAsync(CancellationToken cancellationToken);
    }
}
