/*
 * Periodically re-checks sync items that were parked as pending and marks them resolved once their
 * blocker is gone: locked local or cloud-changed paths, too little local disk space, or too little
 * cloud storage. Start launches a background loop that waits dueTime. Each round then runs the
 * lock and local-space checks against the pending-node repository and the file system, queries
 * cloud storage through the files feed, and raises PendingChanged when any check resolved
 * something. The started flag and the cancellation source are shared by Start, Stop and the loop,
 * and failures are reported through Error rather than thrown.
 */
namespace Synchronizer.Core.Pending;

using QuareFen.Core.Contracts.Interfaces;
using OfficeSuite.BrivoVia.Contracts;
using Synchronizer.Common;
using Synchronizer.Core.Synchronization;
using Synchronizer.FileSystem;
using Synchronizer.FileSystem.Abstractions;
using Synchronizer.Storage.Contracts;
using Synchronizer.Storage.Data;
using Synchronizer.Storage.Enumerations;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

public class PendingInspector : IPendingInspector
{
    /// <summary>
    /// Default delays in milliseconds: the first round runs after 10 s, then the loop pauses 20 s
    /// after each round.
    /// </summary>
    private const int DefaultDueTime = 10000;
    private const int DefaultPeriod = 20000;
    // The minimum interval to retrieve storage.
    private const int MinimumIntervalToRetrieveStorage = 60000;
    private readonly IPendingNodeRepository pendingNodeRepository;
    private readonly ISyncedNodeRepository syncedNodeRepository;
    private readonly ISyncUser syncUser;
    private readonly IFileSystemFacade fileSystemFacade;
    private readonly IFiles filesFeed;
    private readonly ILogger logger;

    /// <summary>
    /// MinValue makes the first cloud check query storage at once instead of waiting out the 60 s
    /// interval.
    /// </summary>
    private DateTime lastStorageRetrieval;
    private bool started;
    /// <summary>
    /// Replaced on every Start. The loop reads its token once, so a loop from an earlier Start
    /// still sees its own cancelled token.
    /// </summary>
    private CancellationTokenSource cts;

    public PendingInspector(IPendingNodeRepository pendingNodeRepository, ISyncedNodeRepository syncedNodeRepository,
        ISyncUser syncUser, IFileSystemFacade fileSystemFacade, IFiles filesFeed,
        ILogger logger)
    {
        this.pendingNodeRepository = pendingNodeRepository;
        this.syncedNodeRepository = syncedNodeRepository;
        this.syncUser = syncUser;
        this.fileSystemFacade = fileSystemFacade;
        this.filesFeed = filesFeed;
        this.logger = logger;
        this.lastStorageRetrieval = DateTime.MinValue;
    }

    public event EventHandler<PendingEventArgs> PendingChanged;

    public event EventHandler<PendingErrorEventArgs> Error;

    public void Start()
    {
        this.Start(DefaultDueTime, DefaultPeriod);
    }

    /// <summary>
    /// Throws InvalidOperationException if a loop is already running. StartCore is not awaited, and
    /// because it begins with a delay, Start returns straight away.
    /// </summary>
    public void Start(int dueTime, int period)
    {
        if (this.started)
        {
            throw new InvalidOperationException("already started");
        }
        this.started = true;
        this.cts = new CancellationTokenSource();
        this.StartCore(dueTime, period);
    }

    /// <summary>
    /// Before any Start, only the flag is cleared because cts is still null. The loop ends at its
    /// next condition check, after any delay in progress runs out, since the delays take no token.
    /// </summary>
    public void Stop()
    {
        this.started = false;
        this.cts?.Cancel();
    }

    protected virtual void OnPendingChanged(PendingEventArgs args) => this.PendingChanged?.Invoke(this, args);

    protected virtual void OnError(PendingErrorEventArgs args) => this.Error?.Invoke(this, args);

    /// <summary>
    /// Runs until started is false. A cancelled cloud query is swallowed, and other cloud-check
    /// errors are logged and raised through Error. UnauthorizedAccessException from the local
    /// checks is reported as a warning; any other exception from them is logged as an error and
    /// raised through Error.
    /// </summary>
    private async Task StartCore(int dueTime, int period)
    {
        // Captured once, so a Stop followed by a new Start still ends this loop even though
        // started is true again.
        var token = this.cts.Token;
        await Task.Delay(dueTime);
        while (this.started && !token.IsCancellationRequested)
        {
            try
            {
                // The local checks run outside the inner try, so if either of them throws, the
                // cloud check is skipped for that round.
                var lockedResult = this.CheckLockedNodes();
                var localSpaceResult = this.CheckLocalFreeSpace();
                try
                {
                    var cloudFreeSpaceResult = await this.CheckCloudFreeSpaceAsync(token);
                    // Raises one PendingChanged per round, however many items were resolved, and
                    // none once Stop has been called.
                    if (this.started && !token.IsCancellationRequested && (lockedResult || localSpaceResult || cloudFreeSpaceResult))
                    {
                        this.OnPendingChanged(new(true));
                    }
                }
                catch (OperationCanceledException)
                {
                    // Ignored.
                }
                catch (Exception ex)
                {
                    this.logger.LogError("Cloud free space checking error", ex);
                    this.OnError(new PendingErrorEventArgs(ex));
                }
            }
            catch (UnauthorizedAccessException ex)
            {
                this.logger.LogWarn("Unauthorized exception in PendingInspecion", ex);
                this.OnError(new PendingErrorEventArgs(ex));
            }
            catch (Exception ex)
            {
                this.logger.LogError("Pending inspection error", ex);
                this.OnError(new PendingErrorEventArgs(ex));
            }
            finally
            {
                // Runs after failures too, so a round that errored is retried after period
                // milliseconds.
                await Task.Delay(period);
            }
        }
    }

    /// <summary>
    /// Check locked local nodes and cloud-changed nodes.
    /// Return true if at least one error has been resolved.
    /// </summary>
    private bool CheckLockedNodes()
    {
        var hasResolved = false;
        var localLockedNodes = this.pendingNodeRepository.GetPendingLocalNodesWithReason(PendingLocalReason.LockedNode);
        foreach (PendingLocalNode item in localLockedNodes)
        {
            var (isLocked, isDirectory) = this.IsLocked(item.LocalRelativePath, item.OnlyReadAccessRequired);
            if (!isLocked)
            {
                // The second value is true whenever the path exists as a file or directory. A
                // missing path with no synced cloud key counts as resolved without any repository
                // change. Every other unlocked case is marked resolved in the repository.
                if (!isDirectory && item.SyncedCloudKey == null)
                {
                    hasResolved = true;
                }
                else
                {
                    this.logger.LogInfo($"Unlock detected for file/directory {item.LocalRelativePath}");
                    this.pendingNodeRepository.SetLockedNodesErrorResolved(item.LocalRelativePath);
                    hasResolved = true;
                }
            }
        }

        var pendingCloudLockedNodes = this.pendingNodeRepository.GetPendingCloudNodesWithReason(PendingCloudReason.LockedNode);
        // When both lists have entries, a cloud node whose path is also a locked local node is
        // skipped and not tested in this round.
        var hasCloudAndLocalLockedPairs = pendingCloudLockedNodes.Count > 0 && localLockedNodes.Count > 0;
        foreach (var pendingCloudLockedNode in pendingCloudLockedNodes)
        {
            if (hasCloudAndLocalLockedPairs && localLockedNodes.Any(x => x.LocalRelativePath == pendingCloudLockedNode.NotAccessibleLocalRelativePath))
            {
                continue;
            }

            // Tested for read-write access. A path that no longer exists counts as unlocked and is
            // resolved.
            var (isLocked, _) = this.IsLocked(pendingCloudLockedNode.NotAccessibleLocalRelativePath, false);
            if (!isLocked)
            {
                this.logger.LogInfo($"Unlock detected for cloud changed file/directory {pendingCloudLockedNode.NotAccessibleLocalRelativePath}");
                pendingCloudLockedNode.IsErrorResolved = true;
                this.pendingNodeRepository.Update(pendingCloudLockedNode);
                hasResolved = true;
            }
        }

        return hasResolved;
    }

    /// <summary>
    /// Check local free space, or whether pending nodes have been deleted.
    /// </summary>
    private bool CheckLocalFreeSpace()
    {
        var pendingDownloadFiles = this.pendingNodeRepository.GetPendingCloudNodesWithReason(PendingCloudReason.NotSufficientLocalStorageSpace);
        var pendingDownloadFilesReadOnlyLocalSpace = this.pendingNodeRepository.GetPendingLocalNodesWithReason(PendingLocalReason.NotSufficientLocalStorageSpace);
        // Returns false without touching the disk when nothing is waiting for local space.
        if (pendingDownloadFilesReadOnlyLocalSpace.Count == 0 && pendingDownloadFiles.Count == 0)
        {
            return false;
        }

        var hasResolved = false;

        // Free space is read once, for the volume holding the sync root, and shared by both loops.
        var root = this.fileSystemFacade.GetPathRoot(this.syncUser.RootPath);
        var availableFreeSpace = this.fileSystemFacade.GetAvailableFreeSpace(root);

        foreach (var pendingUploadFile in pendingDownloadFilesReadOnlyLocalSpace)
        {
            var localRelativePath = pendingUploadFile.LocalRelativePath;
            var absoluteLocalPath = Path.Combine(this.syncUser.RootPath, localRelativePath);
            var pendingFileInfo = this.fileSystemFacade.GetFileInfo(absoluteLocalPath);
            // A vanished file drops its pending entry without counting as resolved. An existing
            // file is resolved when free space is strictly greater than its length. This loop
            // never lowers availableFreeSpace, so each entry is compared against the full figure.
            if (!pendingFileInfo.Exists)
            {
                // If it doesn't exist, delete it.
                this.pendingNodeRepository.DeletePendingLocalNode(pendingUploadFile.LocalRelativePath);
            }
            else if (availableFreeSpace > pendingFileInfo.Length)
            {
                pendingUploadFile.IsErrorResolved = true;
                this.pendingNodeRepository.Update(pendingUploadFile);
                hasResolved = true;
            }
        }

        // Smallest downloads come first, so as many as possible fit. Size must have a value,
        // otherwise Size.Value throws InvalidOperationException.
        foreach (var pendingDownloadFile in pendingDownloadFiles.OrderBy(x => x.Size))
        {
            var cloudNodeKey = pendingDownloadFile.CloudNodeKey;
            var syncedNode = this.syncedNodeRepository.GetNode(cloudNodeKey);
            var requiredSize = pendingDownloadFile.Size.Value;

            // Download requires more space than size of new file.
            // Its previous version should be deleted.
            // Try to make this to ensure that local disk has enough free space.
            requiredSize = FileTransferSizeHelper.GetRequiredSizeForDownload(requiredSize, syncedNode);

            if (availableFreeSpace > requiredSize)
            {
                pendingDownloadFile.IsErrorResolved = true;
                this.pendingNodeRepository.Update(pendingDownloadFile);
                hasResolved = true;

                // Only the file's Size is deducted, not requiredSize. Example: with 1000 bytes
                // free and sizes 300 then 500, if the first passes, the second is measured against
                // 700.
                availableFreeSpace -= pendingDownloadFile.Size.Value;
            }
        }

        return hasResolved;
    }

    /// <summary>
    /// Check free space of cloud.
    /// </summary>
    private async Task<bool> CheckCloudFreeSpaceAsync(CancellationToken ct)
    {
        var pendingUploadFiles = this.pendingNodeRepository.GetPendingLocalNodesWithReason(PendingLocalReason.NotSufficientSpaceForFile);
        if (pendingUploadFiles.Count == 0)
        {
            return false;
        }

        var timeSpan = DateTime.Now - this.lastStorageRetrieval;
        // Skips the query when every pending upload is already resolved or the last storage query
        // was less than 60 s ago. Example: 45 s after the last query, 45000 < 60000, so it returns
        // false.
        if (!pendingUploadFiles.Any(x => !x.IsErrorResolved) || timeSpan.TotalMilliseconds < MinimumIntervalToRetrieveStorage)
        {
            return false;
        }

        var hasResolved = false;
        var storageResult = await this.filesFeed.Storage(this.syncUser.User.Account, this.syncUser.User.Token, ct);
        // Set before the cancellation check, so a query that returns after cancellation still
        // restarts the 60 s interval. A query that throws leaves the old time in place.
        this.lastStorageRetrieval = DateTime.Now;
        ct.ThrowIfCancellationRequested();

        // Remaining cloud quota. Each upload that fits draws on it, smallest first.
        var spaceLeft = storageResult.Maximum - storageResult.Size;
        // The list holds every pending upload whose file still exists with the same index,
        // already-resolved ones included. Each one that fits takes from spaceLeft.
        foreach (var (item, size) in this.ProcessAndSortPendingUploads(pendingUploadFiles))
        {
            SyncedNode syncedNode = null;
            if (item.LocalIndexNode.HasValue)
            {
                syncedNode = this.syncedNodeRepository.GetNode(item.LocalIndexNode.Value);
            }

            // An upload replacing a synced file needs only the growth: a 900-byte file over a
            // 600-byte synced version needs 300. A file that shrank gives a negative figure, which
            // always passes and adds to spaceLeft.
            var requiredSpace = size;
            if (syncedNode != null)
            {
                requiredSpace -= syncedNode.Local.Size;
            }

            if (spaceLeft > requiredSpace)
            {
                spaceLeft -= requiredSpace;
                item.IsErrorResolved = true;
                this.pendingNodeRepository.Update(item);
                hasResolved = true;
            }
        }

        return hasResolved;
    }

    /// <summary>
    /// Pairs each pending upload still on disk with its current length, sorted ascending. A missing
    /// file drops its entry. An entry whose file index changed is deleted from the repository and
    /// is dropped too.
    /// </summary>
    private List<(PendingLocalNode, long)> ProcessAndSortPendingUploads(IReadOnlyList<PendingLocalNode> pendingUploadFiles)
    {
        var res = new List<(PendingLocalNode, long)>();
        foreach (var item in pendingUploadFiles)
        {
            var absoluteLocalPath = Path.Combine(this.syncUser.RootPath, item.LocalRelativePath);
            var fileInfo = this.fileSystemFacade.GetFileInfo(absoluteLocalPath);
            if (fileInfo.Exists)
            {
                var fileIndex = this.fileSystemFacade.GetFileInformationByFileInfo(fileInfo).IndexNode;
                // An index that no longer matches the stored one deletes the pending entry, and
                // the file is left out of the result.
                if (fileIndex != item.LocalIndexNode)
                {
                    this.pendingNodeRepository.DeletePendingLocalNode(item.LocalRelativePath);
                    continue;
                }

                res.Add((item, fileInfo.Length));
            }
            else
            {
                this.pendingNodeRepository.DeletePendingLocalNode(item.LocalRelativePath);
            }
        }

        // Sorted ascending by current file length, so the caller tries the smallest uploads first.
        res.Sort((a, b) => a.Item2.CompareTo(b.Item2));

        return res;
    }

    /// <summary>
    /// The second value reports that the path exists, as a file or as a directory, not whether it
    /// is a directory. onlyReadAccessRequired applies only to files. A missing path returns (false,
    /// false), which callers treat as unlocked.
    /// </summary>
    private (bool IsLocked, bool IsDirectory) IsLocked(string localRelativePath, bool onlyReadAccessRequired)
    {
        var path = Path.Combine(this.syncUser.RootPath, localRelativePath);
        if (this.fileSystemFacade.FileExists(path))
        {
            return (this.fileSystemFacade.IsFileLocked(path, onlyReadAccessRequired), true);

        }

        if (this.fileSystemFacade.DirectoryExists(path))
        {
            return (this.fileSystemFacade.IsDirectoryLocked(path), true);
        }

        // Cannot find the file/directory.
        return (false, false);
    }
}
