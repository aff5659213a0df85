/*
 * Holds one SynchronizationFolder per folder id, created on first use through the factory, and
 * lends folders to spool workers. Every folder stays in allFolders, and it is also in
 * unlockedFolders while no worker is processing it or idling on it. Locking a folder means
 * removing it from unlockedFolders. TryProcessFolderAsync picks a folder with commands the worker
 * supports, trying the selected folder first, then the inbox, then any unlocked folder.
 * TryStartImapIdleAsync picks a folder to idle on by similar rules. OperationStatus is InProgress
 * while a folder is being processed.
 */
using OfficeSuite.Mail.Core.Imap.Commands;
using OfficeSuite.Organizer.Common;
using OfficeSuite.Organizer.Core.Sync.Commands;
using OfficeSuite.Organizer.Core.Sync.Dispatching;

namespace OfficeSuite.Mail.Core.Imap;

internal class SynchronizationFolders : ISynchronizationFolders, ICommandTypesContainer, IDisposable
{
    private readonly Func<int, SynchronizationFolder> syncFolderFactory;
    /// <summary>
    /// Folders are added here and never removed; Forward is the lookup by folder id.
    /// </summary>
    private readonly BiDirectionalMap<int, SynchronizationFolder> allFolders =
        new BiDirectionalMap<int, SynchronizationFolder>();

    /// <summary>
    /// Holds the folders that are free for selection; a locked folder is missing here but still
    /// present in allFolders.
    /// </summary>
    private readonly Dictionary<int, SynchronizationFolder> unlockedFolders = new Dictionary<int, SynchronizationFolder>();
    /// <summary>
    /// Zero is the default; the selection methods only use ids greater than zero.
    /// </summary>
    private int selectedFolderId;
    private OperationStatus operationStatus;
    private int inboxFolderId;
    private bool disposed;

    public SynchronizationFolders(
        Func<int, SynchronizationFolder> syncFolderFactory)
    {
        this.syncFolderFactory = syncFolderFactory;
    }

    public event EventHandler<EventArgs> OperationStatusChanged;

    public int SelectedFolderId
    {
        get { return this.selectedFolderId; }
        set
        {
            // Setting the id creates the folder if it is unknown, so later lookups by this id
            // succeed. InboxFolderId does the same.
            EnsureFolder(value);

            if (this.selectedFolderId != value)
            {
                this.selectedFolderId = value;
            }
        }
    }

    public OperationStatus OperationStatus
    {
        get
        {
            return operationStatus;
        }

        private set
        {
            if (this.operationStatus != value)
            {
                this.operationStatus = value;
                // The event fires only on a real change, so setting the same status twice raises
                // it once.
                this.OperationStatusChanged?.Invoke(this, EventArgs.Empty);
            }
        }
    }

    public int InboxFolderId
    {
        get { return this.inboxFolderId; }
        set
        {
            EnsureFolder(value);

            if (this.inboxFolderId != value)
            {
                this.inboxFolderId = value;
            }
        }
    }

    private void EnsureFolder(int folderId)
    {
        if (!this.allFolders.Forward.Contains(folderId))
        {
            // The factory is called only for an id not yet in allFolders, so each id gets a single
            // folder.
            var synchronizationFolder = this.syncFolderFactory.Invoke(folderId);

            Add(synchronizationFolder);
        }
    }

    private SynchronizationFolder Get(int folderId)
    {
        EnsureFolder(folderId);

        return this.allFolders.Forward[folderId];
    }

    private void Add(SynchronizationFolder folder)
    {
        // Called only from EnsureFolder for a new id, so both adds see a fresh key.
        this.allFolders.Add(folder.FolderId, folder);
        this.unlockedFolders.Add(folder.FolderId, folder);
    }

    private SynchronizationFolder GetFolderForProcessing(IEnumerable<ImapCommandTypes> types)
    {
        SynchronizationFolder imapFolder = null;

        // always prioritize selected folder else inbox folder if selected has commands else
        // get any folder if it matches any types
        if (this.SelectedFolderId > 0 && this.unlockedFolders.ContainsKey(this.SelectedFolderId))
        {
            var selectedFolder = this.unlockedFolders[this.SelectedFolderId];

            // The selected folder is taken only if it queues at least one command type the worker
            // supports. For example, if it holds only ModifyIndex work and the worker cannot run
            // that, the inbox is tried next.
            if (types.Any(type => selectedFolder.CommandTypes.Contains(type)))
            {
                imapFolder = selectedFolder;
            }
        }

        if (imapFolder == null && this.InboxFolderId > 0 && this.unlockedFolders.ContainsKey(InboxFolderId))
        {
            var inboxFolder = this.unlockedFolders[this.InboxFolderId];

            if (types.Any(type => inboxFolder.CommandTypes.Contains(type)))
            {
                imapFolder = inboxFolder;
            }
        }

        if (imapFolder == null)
        {
            // Falls back to the first matching unlocked folder in dictionary enumeration order, or
            // null when none matches.
            imapFolder = GetFoldersWithCommands(types);
        }

        return imapFolder;
    }

    private SynchronizationFolder GetFoldersWithCommands(IEnumerable<ImapCommandTypes> types)
    {
        CheckDisposed();

        foreach (var (_, folder) in this.unlockedFolders)
        {
            foreach (var commandType in types)
            {
                if (types.Any(t => folder.CommandTypes.Contains(t)))
                {
                    return folder;
                }
            }
        }

        return null;
    }

    public HashSet<ImapCommandTypes> GetCommandTypes(int folderId)
    {
        HashSet<ImapCommandTypes> types = null;

        // Locked folders are included here; an unknown id gives an empty set rather than null.
        if (this.allFolders.Forward.Contains(folderId))
        {
            types = this.allFolders.Forward[folderId].CommandTypes;
        }

        return types ?? new HashSet<ImapCommandTypes>();
    }

    /// <summary>
    /// A new set on each call, built from unlocked folders only, so commands queued in a locked
    /// folder are not counted.
    /// </summary>
    public HashSet<ImapCommandTypes> CommandTypes
    {
        get
        {
            var cmdTypes = new HashSet<ImapCommandTypes>();

            foreach (var (_, folder) in this.unlockedFolders)
            {
                cmdTypes.UnionWith(folder.CommandTypes);
            }

            return cmdTypes;
        }
    }

    public void Enqueue(IBaseCommandTask<IFolderCommand> task)
    {
        CheckDisposed();

        // Creates the folder on demand for the command's folder id. Locked folders are also
        // reached, which lets their own Enqueue stop an idle or preempt a command.
        var f = this.Get((int)task.Command.FolderId);

        f.Enqueue(task, task.Priority);
    }

    private void LockFolder(SynchronizationFolder folder)
    {
        // Removing the folder hides it from selection and from CommandTypes without losing it from
        // allFolders.
        this.unlockedFolders.Remove(folder.FolderId);
    }

    private void UnlockFolder(SynchronizationFolder folder)
    {
        // The folder is re-added only if it is known and currently locked, so a second unlock
        // never adds the same key twice.
        if (this.allFolders.Forward.Contains(folder.FolderId) && IsLocked(folder))
        {
            this.unlockedFolders.Add(folder.FolderId, this.allFolders.Forward[folder.FolderId]);
        }
    }

    private bool IsLocked(SynchronizationFolder folder)
    {
        return !this.unlockedFolders.ContainsKey(folder.FolderId);
    }

    public async Task<bool> TryProcessFolderAsync(IImapSpoolWorker worker,
        CancellationToken gracefulCancellationToken,
        CancellationToken shutdownCancellationToken)
    {
        CheckDisposed();

        // A null choice skips the lock and the status change, and the method returns false.
        var syncFolder = GetFolderForProcessing(worker.SupportedCommands);

        try
        {
            if (syncFolder != null)
            {
                LockFolder(syncFolder);

                // Status is reset to Idle and the folder unlocked in the finally block, even when
                // DoWorkAsync throws.
                this.OperationStatus = OperationStatus.InProgress;

                await syncFolder.DoWorkAsync(worker,
                    gracefulCancellationToken,
                    shutdownCancellationToken);
            }
        }
        finally
        {
            if (syncFolder != null)
            {
                this.OperationStatus = OperationStatus.Idle;
                UnlockFolder(syncFolder);
            }
        }

        // True means a folder was taken, even if its work then failed or was cancelled.
        return syncFolder != null;
    }

    private SynchronizationFolder GetImapFolderForStartIdle()
    {
        SynchronizationFolder imapFolder = null;
        var hasCommands = false;

        // An empty selected folder is chosen for idle. A selected folder that has commands blocks
        // idle entirely, because hasCommands then keeps the inbox branch from running.
        if (this.SelectedFolderId > 0 && this.unlockedFolders.ContainsKey(this.SelectedFolderId))
        {
            var selectedFolder = this.unlockedFolders[this.SelectedFolderId];
            hasCommands = selectedFolder.HasCommands;

            if (!hasCommands)
            {
                imapFolder = selectedFolder;
            }
        }

        // The inbox is skipped while any unlocked folder has ModifyIndex work queued.
        if (!hasCommands && imapFolder == null && this.InboxFolderId > 0 &&
            this.unlockedFolders.ContainsKey(this.InboxFolderId) &&
            !this.CommandTypes.Contains(ImapCommandTypes.ModifyIndex))
        {
            // changing index is the only operation we want to execute on Inbox again after finishing it
            // because it means we found more results on the server to be downloaded
            // after processing a new batch call Idle for inbox again
            // the rest of the operations we may execute also on a renamed folder and may mean that the new batch was processed
            // since only index operation changes the Uid ranges into in the index table

            imapFolder = this.unlockedFolders[this.InboxFolderId];
        }

        return imapFolder;
    }

    public async Task<bool> TryStartImapIdleAsync(
        IImapSpoolWorker worker,
        CancellationToken gracefulCancellationToken,
        CancellationToken shutdownCancellationToken)
    {
        CheckDisposed();

        var imapFolder = GetImapFolderForStartIdle();
        var imapIdleStarted = false;

        if (imapFolder != null && !IsLocked(imapFolder))
        {
            try
            {
                LockFolder(imapFolder);

                // Set before the await, so the result is true even when the idle ends by
                // cancellation or error.
                imapIdleStarted = true;

                await imapFolder.StartIdleAsync(
                    worker,
                    gracefulCancellationToken,
                    shutdownCancellationToken);
            }
            finally
            {
                // Unlocked in the finally block so the folder can be chosen again however the idle
                // ends.
                UnlockFolder(imapFolder);
            }
        }

        return imapIdleStarted;
    }


    private void CheckDisposed()
    {
        if (this.disposed)
        {
            throw new ObjectDisposedException(GetType().ToString());
        }
    }

    public void Dispose()
    {
        // Locked folders are disposed as well, since the loop runs over allFolders; later calls do
        // nothing.
        if (!this.disposed)
        {
            foreach (var (_, folder) in this.allFolders)
            {
                folder.Dispose();
            }

            this.disposed = true;
        }
    }
}
