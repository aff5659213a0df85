/*
 * Contract for reading a user's cloud drive nodes, either as the whole paged listing or for a
 * chosen set of keys.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Synchronizer.Common;

namespace Synchronizer.Drive;

public interface IDriveFacade
{
    Task<IReadOnlyList<CloudNode>> GetAllDirectoriesAndFilesRecursiveAsync(MSUser user, bool calcHashes, CancellationToken cancellationToken);

    Task<IReadOnlyList<CloudNode>> GetDirectoriesAndFilesByKeysAsync(MSUser user, IEnumerable<string> keys, CancellationToken cancellationToken);
}
