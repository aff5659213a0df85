using System.Threading.Tasks;
using OfficeSuite.BrivoVia.Data;

namespace MiraLor.RecentFiles
{
    /// <summary>
    /// Contract for recording recent-file entries on open or save.
    /// </summary>
    public interface IRecentFilesRecorder
    {
        /// <summary>The Recent item was recorded on device file.</summary>
        /// <param name="filePath">Path of the item.</param>
        Task RecordLocalFileAsync(string filePath);

        /// <summary>Saves last saved item for the account.</summary>
        /// <param name="fileId">Id of the item.</param>
        Task RecordDriveFileAsync(FileId fileId);

        /// <summary>Saves link for the item for the account.</summary>
        /// <param name="fileId">File id of the item on drive.</param>
        /// <param name="fileName">File name of the item on drive.</param>
        /// <param name="ownerName">Name of the owner of the item.</param>
        Task RecordSharedLinkAsync(FileId fileId, string fileName, string ownerName, string access);
    }
}
