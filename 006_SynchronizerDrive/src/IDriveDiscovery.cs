/*
 * Fetches a user's cloud nodes as read-only lists, either all of them or only those matching given
 * keys, asynchronously and with cancellation.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using OfficeSuite.BrivoVia;
using Synchronizer.Common;
using Synchronizer.Drive.Extensions;

namespace Synchronizer.Drive
{
    public interface IDriveDiscovery
    {
        Task<IReadOnlyList<CloudNode>> GetAllNodes(MSUser user, CancellationToken cancellationToken);
        Task<IReadOnlyList<CloudNode>> GetNodesByKeys(MSUser user, IEnumerable<string> keys, CancellationToken cancellationToken);
    }
}
