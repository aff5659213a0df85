/*
 * Share operation the context menu calls for one full local path.
 */
using System.Threading;

namespace Synchronizer.WCF.Services
{
    public interface IFileShareService
    {
        void ShareFile(string fullPath, CancellationToken ct);
    }
}
