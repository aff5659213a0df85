/*
 * Switches a network service online or offline, each call cancellable by a token.
 */
using System.Threading;
using System.Threading.Tasks;

namespace OfficeSuite.Organizer.Core.Interfaces
{
    public interface INetworkService
    {
        Task GoOnlineAsync(CancellationToken cancellationToken);
        Task GoOfflineAsync(CancellationToken cancellationToken);
    }
}
