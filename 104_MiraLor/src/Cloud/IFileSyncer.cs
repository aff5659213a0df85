namespace MiraLor.Cloud
{
    using System.Threading;
    using System.Threading.Tasks;
    using OfficeSuite.BrivoVia.Data;
    using MiraLor.BrivoVia;

    /// <summary>
    /// Interface for the file syncer.
    /// </summary>
    public interface IFileSyncer
    {
        /// <summary>
        /// Cloud synchronization procedure.
        /// </summary>
        /// <param name="account">User account.</param>
        /// <param name="token">User connect token. This can be public token, or private token.</param>
        /// <param name="parentId">Cloud parent folder ID of the synchronized file.</param>
        /// <param name="path">Path where file should be placed.</param>
        /// <param name="fileName">File Name match the name in the current one.</param>
        /// <param name="session">Additional session parameter.</param>
        /// <param name="cancellationToken">Cancellation Token.</param>
        /// <returns>Sync file info result.</returns>
        Task<FileResult> Sync(string account, string token, string parentId, string path, string fileName, FileSession session, CancellationToken cancellationToken);

        /// <summary>
        /// Cloud synchronization procedure.
        /// </summary>
        /// <param name="account">User account.</param>
        /// <param name="token">User connect token. This can be public token, or private token.</param>
        /// <param name="fileId">File identification object.</param>
        /// <param name="path">Local file path to sync the file.</param>
        /// <param name="session">Additional session parameter.</param>
        /// <param name="cancellationToken">Cancellation Token.</param>
        /// <returns>Sync file info result.</returns>
        Task<FileResult> Sync(string account, string token, FileId fileId, string path, FileSession session, CancellationToken cancellationToken);
    }
}
