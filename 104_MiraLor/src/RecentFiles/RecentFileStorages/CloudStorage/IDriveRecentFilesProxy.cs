/*
 * Loads and saves recent-file data for a cloud drive asynchronously, as a DriveFilesHolder, with
 * both calls cancellable through a token.
 */
using System.Threading;
using System.Threading.Tasks;
using OfficeSuite.BrivoVia.Data;

namespace MiraLor.RecentFiles.RecentFileStorages.CloudStorage
{
    public interface IDriveRecentFilesProxy
    {
        Task<DriveFilesHolder> GetFilesAsync(CancellationToken token);

        Task<BinUpdateResult> PutFilesAsync(DriveFilesHolder data, CancellationToken token);
    }
}
