using OfficeSuite.BrivoVia.Data;
using System.Threading.Tasks;
using SyncFiles = OfficeSuite.BrivoVia.Data.SyncFiles;

namespace OfficeSuite.BrivoVia.Contracts
{
    /// <summary>
    /// A set of calls for file handling
    /// </summary>
    public interface IFiles
    {
        /// <summary>
        /// Get a list of all revisions for a revision
        /// </summary>
        /// <param name="id">the file id</param>
        /// <param name="options">list options</param>
        /// The cancellation token
        Task<Pager<FileVersion>> ListRevisions(string account, string token, FileId id, ListOptions options, System.Threading.CancellationToken ct);

        /// <summary>
        /// Restore a previous file revision as the current revision
        /// </summary>
        Task<FileResult> RestoreRevision(string account, string token, FileId fileId, string revisionId, System.Threading.CancellationToken ct);

        /// <summary>
        /// Get a list of all sub-directories in the specified folder
        /// </summary>
        /// <param name="id">the folder id</param>
        /// <param name="options">list options</param>
        /// The cancellation token
        Task<Pager<FileResult>> ListDirectories(string account, string token, FileId id, ListOptions options, System.Threading.CancellationToken ct);

        /// <summary>
        /// Get a list of all files in the specified folder, and its sub-folders
        /// </summary>
        /// <param name="account">Account id</param>
        /// <param name="root">the root folder id</param>
        /// <param name="options">list options</param>
        /// The cancellation token
        Task<Pager<FileResult>> ListRecursive(string account, string token, FileId root, ListOptions options, System.Threading.CancellationToken ct);

        /// <summary>
        /// Create a new file stream version, preparing it to be updated with file changes
        /// </summary>
        /// <returns>The URL of the file, and the file id</returns>
        Task<FileStreamCreateResult> CreateStreamVersion(
            string account, string token,
            FileStreamRequest request, string session,
            System.Threading.CancellationToken ct
        );

        /// <summary>
        /// Explicitly commits to the node all the pending changes done to it
        /// The upload prepare call uses a temporary location to store the uploaded bytes
        /// This needs to be called once all the bytes have been uploaded to the URL given 
        /// in an upload prepare call, to move the bytes to their permanent location and change the
        /// file's revision
        /// </summary>
        Task<FileResult> CommitFileStream(string account, string token, string fileAccount, string fileKey, string revision, System.Threading.CancellationToken ct);

        /// <summary>
        /// Create a new folder
        /// </summary>
        /// <param name="account">account id</param>
        /// <param name="token">auth token</param>
        /// <param name="parentId">parent folder</param>
        /// <param name="folderName">folder name</param>
        /// The cancellation token
        Task<FileResult> Mkdir(string account, string token, string parentId, string folderName, System.Threading.CancellationToken ct);

        /// <summary>
        /// Creates the folders of a path under the account's root where they are missing; gives
        /// them from the root to the deepest one.
        /// </summary>
        Task<System.Collections.Generic.IEnumerable<FileResult>> MakePath(string account, string token, System.Collections.Generic.IEnumerable<string> path, System.Threading.CancellationToken ct);

        /// <summary>
        /// Find the file details of the given file
        /// </summary>
        /// <param name="account">account id for the file</param>
        /// <param name="fileAccount">account id for the file</param>
        /// <param name="fileKey">file id: key</param>
        /// The cancellation token
        Task<FileDetails> FileDetails(string account, string token, string fileAccount, string fileKey, System.Threading.CancellationToken ct);

        /// <summary>
        /// Find the file details of the given file
        /// </summary>
        /// <param name="fileAccount">account id for the file</param>
        /// <param name="fileKey">file id: key</param>
        /// The cancellation token
        /// <returns></returns>
        Task<FileDetails> FileDetails(string fileAccount, string fileKey, System.Threading.CancellationToken ct);

        /// <summary>
        /// Rename a file or folder
        /// </summary>
        /// <param name="account"></param>
        /// <param name="token"></param>
        /// <param name="fileOrFolderId"></param>
        /// <param name="newName">new name for the file or folder</param>
        /// <param name="ct">cancellation token</param>
        Task Rename(string account, string token, string fileOrFolderId, string newName, System.Threading.CancellationToken ct);

        /// <summary>
        /// Move a file or folder to a different location
        /// </summary>
        Task<FileResult> MoveTo(string account, string token, FileId source, FileId destination, System.Threading.CancellationToken ct);

        /// <summary>
        /// Move a file or folder to a different location, with an explicit deduplication strategy
        /// </summary>
        /// <param name="account"></param>
        /// <param name="token"></param>
        /// <param name="source"></param>
        /// <param name="destination"></param>
        /// <param name="strategy">How to behave when the file already exists at destination</param>
        /// <param name="ct">cancellation token</param>
        Task<FileResult> MoveToAdvanced(string account, string token, FileId source, FileId destination, DeduplicateStrategy strategy, System.Threading.CancellationToken ct);

        /// <summary>
        /// A convenient API for creating a new simple text file, including uploading its contents
        /// </summary>
        Task<FileResult> QuickFile(string account, string token, FileId parent, string name, string contentType, string content, System.Threading.CancellationToken ct);

        /// <summary>
        /// Read a file as a string
        /// </summary>
        /// <param name="account"></param>
        /// <param name="token"></param>
        /// <param name="fileId"></param>
        /// <param name="ct"></param>
        Task<string> QuickFileRead(string account, string token, FileId fileId, System.Threading.CancellationToken ct);

        /// <summary>
        /// Delete a file or folder.
        /// </summary>
        /// <param name="account"></param>
        /// <param name="token"></param>
        /// <param name="fileId"></param>
        /// The cancellation token
        Task<bool> Delete(string account, string token, string fileId, System.Threading.CancellationToken ct);

        /// <summary>
        /// Create a public URL and make the given file public
        /// </summary>
        Task<string> SharePubliclyWithAccess(string account, string token, FileId fileId, ShareAccess access, System.Threading.CancellationToken ct);

        /// <summary>
        /// Get the account's storage capacity and usage stats
        /// </summary>
        Task<StorageResult> Storage(string account, string token, System.Threading.CancellationToken ct);

        /// <summary>
        /// Synchronous copy of a file or directory
        /// For copying large files, use the method to start the long running copy operation.
        /// </summary>
        Task<FileResult> CopyNow(string account, string token, FileId src, FileId dst, DeduplicateStrategy strategy, System.Threading.CancellationToken ct);

        /// <summary>
        /// Find a file (not folder) by its name
        /// </summary>
        Task<FileResult> Find(string account, string token, FileId parentId, string name, System.Threading.CancellationToken ct);

        /// <summary>
        /// List the files marked as "Recents" in a queue
        /// </summary>
        Task<Pager<RecentFileResult>> ListRecents(string account, string token, string category, ListOptions options, System.Threading.CancellationToken ct);

        /// <summary>
        /// Add a file to the recent file list
        /// </summary>
        Task MakeRecent(string account, string token, FileId fileId, string category, System.Threading.CancellationToken ct = default);

        /// <summary>
        /// Remove a file from the recent file list
        /// </summary>
        Task RemoveRecent(string account, string token, FileId fileId, string category, System.Threading.CancellationToken ct);

        /// <summary>
        /// Make a file favorite (or remove it from the favorite list)
        /// </summary>
        Task<MakeFavoriteResult> MakeFavorite(string account, string token, FileId fileId, bool favorite, System.Threading.CancellationToken ct);

        /// <summary>
        /// List the files marked as "Favorite"
        /// </summary>
        Task<ChangedListPager<FavoriteFileResult>> ListFavorites(string account, string token, ListOptions options, System.Collections.Generic.List<string> filterSuffixes, long? lastUpdate, System.Threading.CancellationToken ct);

        /// <summary>
        /// Find the URL for accessing the file's content
        /// </summary>
        /// <param name="account">the file's account</param>
        /// <param name="token"></param>
        /// <param name="id">file id</param>
        /// <param name="revision">A revision expected to be found for the file. null for the latest revision</param>
        /// The cancellation token
        Task<UrlAndRevision> UrlAndRevision(string account, string token, FileId id, string revision, System.Threading.CancellationToken ct);

        /// <summary>
        /// Find the URL for accessing the file's content
        /// </summary>
        /// <param name="id">file id</param>
        /// <param name="revision">A revision expected to be found for the file. null for the latest revision</param>
        /// The cancellation token
        Task<UrlAndRevision> UrlAndRevision(FileId id, string revision, System.Threading.CancellationToken ct);

        /// <summary>
        /// Download a URL (and session identifier) for accessing the file for editing
        /// </summary>
        /// <param name="account">file's account</param>
        /// <param name="token"></param>
        /// <param name="id">file id</param>
        /// <param name="expectedFileRevision">Caller can specify a specific expected file revision, or null to accept the latest file revision</param>
        /// The cancellation token
        Task<UrlRevisionAndSession> UrlRevisionAndSession(string account, string token, FileId id, string expectedFileRevision, System.Threading.CancellationToken ct, int maxCollabModelVersion, CollaborationMode collaborationMode);

        /// <summary>
        /// Download a URL (and session identifier) for accessing the file for editing
        /// </summary>
        /// <param name="id">file id</param>
        /// <param name="expectedFileRevision">Caller can specify a specific expected file revision, or null to accept the latest file revision</param>
        /// The cancellation token
        Task<UrlRevisionAndSession> UrlRevisionAndSession(FileId id, string expectedFileRevision, System.Threading.CancellationToken ct, int maxCollabModelVersion, CollaborationMode collaborationMode);

        /// <summary>
        /// List files, sorted by their name
        /// </summary>
        /// <param name="account"></param>
        /// <param name="token"></param>
        /// <param name="rootAccount">However the root account is defined. If not specified, uses the given account</param>
        /// <param name="rootKey">The list root "KEY" optionally specified in the start parameter of the request.</param>
        /// <param name="desiredSize">The maximum number of items of resulting chunk</param>
        /// <param name="nextCursor">The cursor from which to start in the results set. If null -> start from the first</param>
        /// <param name="ct"></param>
        /// <returns></returns>
        Task<Pager<FileResult>> FilesList(string account, string token, string rootAccount, string rootKey, int desiredSize, string nextCursor, System.Threading.CancellationToken ct);

        /// <summary>
        /// Returns files other accounts share with this one, filtered and paged by the request.
        /// </summary>
        Task<Pager<SharedFileResult>> FilesListSharedWithMe(string account, string token, ListSharedFilesRequest request, System.Threading.CancellationToken ct);

        /// <summary>
        /// Same as FilesListSharedWithMe but also descends into shared folders.
        /// </summary>
        Task<Pager<SharedFileResult>> FilesListSharedWithMeRecursive(string account, string token, ListSharedFilesRequest request, System.Threading.CancellationToken ct);

        /// <summary>
        /// Purge all files in the account's bin
        /// </summary>
        Task<bool> FilesBinPurge(string account, string token, System.Threading.CancellationToken ct);

        /// <summary>
        /// Request the backend cleanup all the "old" (not committed) uploads
        /// </summary>
        Task FilesPurgeOldUploads(string account, string token, System.Threading.CancellationToken ct);

        /// <summary>
        /// Like ListRecents, but lastUpdate lets the server return only what changed since then;
        /// null asks for the full list.
        /// </summary>
        Task<ChangedListPager<RecentFileResult>> ListRecentsOpt(string account, string token, string category, ListOptions options, long? lastUpdate, System.Threading.CancellationToken ct);
    }

    /// <summary>
    /// Sync-oriented file calls; each result is wrapped in FileSyncResult so the caller can track
    /// sync state per operation.
    /// </summary>
    public interface IFilesSync
    {
        /// <summary>
        /// Lists every entry under root, including nested folders, page by page through
        /// ListOptions.
        /// </summary>
        Task<SyncFiles.FileSyncResult<Pager<FileResult>>> ListSyncRecursive(string account, string token, FileId root, ListOptions options, System.Threading.CancellationToken ct);
        /// <summary>
        /// Lists the whole account rather than one folder.
        /// </summary>
        Task<SyncFiles.FileSyncResult<Pager<FileResult>>> ListAll(string account, string token, ListOptions options, System.Threading.CancellationToken ct);
        /// <summary>
        /// Same as ListAll but asks the server to include content hashes, which can be slower.
        /// </summary>
        Task<SyncFiles.FileSyncResult<Pager<FileResult>>> ListAllCalcHashes(string account, string token, ListOptions options, System.Threading.CancellationToken ct);
        /// <summary>
        /// First step of an upload; the created stream must later be committed with
        /// CommitFileStream or the bytes stay temporary.
        /// </summary>
        Task<SyncFiles.FileSyncResult<FileStreamCreateResult>> CreateStream(string account, string token, SyncFiles.StreamCreateSyncRequest request, System.Threading.CancellationToken ct);
        /// <summary>
        /// Moves uploaded bytes to their permanent place and creates the new revision; call only
        /// after the upload has finished.
        /// </summary>
        Task<SyncFiles.FileSyncResult<FileResult>> CommitFileStream(string account, string token, SyncFiles.StreamCommitRequest request, System.Threading.CancellationToken ct);
        Task<SyncFiles.FileSyncResult<FileResult>> Mkdir(string account, string token, SyncFiles.MkDirRequest request, System.Threading.CancellationToken ct);
        /// <summary>
        /// Fetches details for several ids in one round trip; the result array matches the request
        /// ids.
        /// </summary>
        Task<SyncFiles.FileSyncResult<FileDetails[]>> MultiFileDetails(string account, string token, FileId[] ids, System.Threading.CancellationToken ct);
        Task<SyncFiles.FileSyncResult<FileResult>> Rename(string account, string token, SyncFiles.FileRenameRequest request, System.Threading.CancellationToken ct);
        Task<SyncFiles.FileSyncResult<FileResult>> MoveTo(string account, string token, SyncFiles.MoveToRequest request, System.Threading.CancellationToken ct);
        Task<SyncFiles.FileSyncResult<FileResult>> Copy(string account, string token, SyncFiles.CopyRequest request, System.Threading.CancellationToken ct);
        Task<SyncFiles.FileSyncResult<FileResult>> QuickFile(string account, string token, SyncFiles.QuickFileRequest request, System.Threading.CancellationToken ct);
        /// <summary>
        /// Deletes outright, whereas DeleteToBin keeps the entry recoverable until the bin is
        /// purged.
        /// </summary>
        Task<SyncFiles.FileSyncResult<bool>> Delete(string account, string token, SyncFiles.FileDeleteRequest request, System.Threading.CancellationToken ct);
        Task<SyncFiles.FileSyncResult<bool>> DeleteToBin(string account, string token, SyncFiles.FileDeleteRequest request, System.Threading.CancellationToken ct);
        /// <summary>
        /// Number of write operations recorded for the account, which lets a sync client tell
        /// whether anything changed.
        /// </summary>
        Task<long> WriteOpsCount(string account, string token, System.Threading.CancellationToken ct);
        /// <summary>
        /// Find the URL for accessing the file's content
        /// </summary>
        Task<SyncFiles.FileSyncResult<UrlAndRevisionResult>> UrlAndRevisionAdvanced(string account, string token, SyncFiles.UrlAndRevisionAdvRequest request, System.Threading.CancellationToken ct);
    }
}
