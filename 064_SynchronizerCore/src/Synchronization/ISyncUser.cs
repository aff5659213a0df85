/*
 * Supplies the syncing user, the root path and a way to turn full paths into relative ones.
 */
using Synchronizer.Drive;

namespace Synchronizer.Core.Synchronization
{
    public interface ISyncUser
    {
        MSUser User { get; }

        string RootPath { get; }

        string GetRelativePath(string fullPath);
    }
}
