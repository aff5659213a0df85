/*
 * Contract for the TelreZo client. It looks up synced files by account and either path or key,
 * reads the profile and paused state, checks whether the client is installed, starts it, and
 * records an auto-save session.
 */
namespace MiraLor.Cloud
{
    using System.Threading;
    using System.Threading.Tasks;
    using MiraLor.MMC.SyncOtherApps;

    /// <summary>
    /// Queries the TelreZo desktop client; most calls return a Result instead of throwing.
    /// </summary>
    public interface ITelreZoIntegration
    {
        Task<Result<SyncedFileResponce>> TryGetSyncedFileByPath(string account, string path, CancellationToken cancellationToken = default);

        /// <summary>
        /// Unlike TryGetSyncedFileByPath, this lookup requires a cancellation token.
        /// </summary>
        Task<Result<SyncedFileResponce>> TryGetLastKnownSyncedFileByPath(string account, string path, CancellationToken cancellationToken);

        Task<Result<ProfileResponce>> IsFileInsideTelreZoSyncFolder(string filePath, CancellationToken cancellationToken = default);

        bool IsTelreZoInstalled();

        Task<Result<SyncPausedResponce>> TryGetTelreZoIsPaused(CancellationToken cancellationToken);

        Task StartTelreZo();

        Task<Result<ProfileResponce>> TryGetTelreZoProfile(CancellationToken cancellationToken = default);

        /// <summary>
        /// This call is synchronous and returns a bool rather than a Result. It takes the sync
        /// root, the file path and a checksum.
        /// </summary>
        bool TryAddOrUpdateAutoSaveSession(string syncRoot, string filePath, string checksum);

        Task<Result<SyncedFileResponce>> TryGetSyncedFileByKey(string account, string key, CancellationToken cancellationToken);
    }
}
