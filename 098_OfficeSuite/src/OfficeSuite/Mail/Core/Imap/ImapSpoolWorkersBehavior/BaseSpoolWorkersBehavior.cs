/*
 * Shared logic for choosing which IMAP spool worker to stop, so that queued commands or the
 * selected folder's IDLE can get a worker. Subclasses assign each worker's SupportedCommands in
 * their constructors and call these helpers from their StopWorkerIfNecessary.
 * TryStopWorkerForSelectedFolderId ties the helpers together and defers the nothing-pending case
 * to the abstract GetWorkerToStopToAllowSelectedFolderIdle.
 */
namespace OfficeSuite.Mail.Core.Imap.ImapSpoolWorkersBehavior;

using Commands;
using System.Threading.Tasks;

abstract class BaseSpoolWorkersBehavior
{
    protected readonly IReadOnlyList<IImapSpoolWorker> spoolWorkers;

    public BaseSpoolWorkersBehavior(IReadOnlyList<IImapSpoolWorker> spoolWorkers)
    {
        this.spoolWorkers = spoolWorkers;
    }

    /// <summary>
    /// Builds a new set holding the union of both containers' types and leaves the inputs
    /// unchanged; for example, {Main} and {Upload, Main} give {Main, Upload}.
    /// </summary>
    protected HashSet<ImapCommandTypes> CombineCommandTypes(ICommandTypesContainer left,
        ICommandTypesContainer right)
    {
        var accountCommands = new HashSet<ImapCommandTypes>(left.CommandTypes);

        accountCommands.UnionWith(right.CommandTypes);
        return accountCommands;
    }

    /// <summary>
    /// Finds the workers idling on the inbox and on the selected folder. When both exist, the inbox
    /// worker is returned, so the selected folder keeps its IDLE. When the two ids are equal, only
    /// the inbox slot is filled. The result is null when neither folder is idling.
    /// </summary>
    protected IImapSpoolWorker GetLowestPriorityWorkerInIdle(int inboxFolderId, int selectedFolderId)
    {
        IImapSpoolWorker inboxFolderCommand = null;
        IImapSpoolWorker selectedFolderCommand = null;

        foreach (var spoolWorker in spoolWorkers)
        {
            if (spoolWorker.Command is IdleCommand idleCommand)
            {
                if (idleCommand.FolderId == inboxFolderId)
                {
                    inboxFolderCommand = spoolWorker;
                }
                else if (idleCommand.FolderId == selectedFolderId)
                {
                    selectedFolderCommand = spoolWorker;
                }
            }
        }

        IImapSpoolWorker workerToStop = null;

        if (inboxFolderCommand != null && selectedFolderCommand != null)
        {
            workerToStop = inboxFolderCommand;
        }
        else
        {
            workerToStop = inboxFolderCommand ?? selectedFolderCommand;
        }

        return workerToStop;
    }

    /// <summary>
    /// True when any worker's current command is an IDLE on the given folder.
    /// </summary>
    protected bool IsSelectedFolderAlreadyInIdle(int selectedFolderId)
    {
        bool idleExists = false;
        foreach (var spoolWorker in spoolWorkers)
        {
            if (spoolWorker.Command is IdleCommand idleCommand &&
                idleCommand.FolderId == selectedFolderId)
            {
                idleExists = true;
            }
        }

        return idleExists;
    }

    /// <summary>
    /// A worker counts as free when it is not working and supports at least one pending type, so an
    /// empty pending set always yields false.
    /// </summary>
    protected bool HasFreeWorker(HashSet<ImapCommandTypes> pendingCommandTypes)
    {
        var freeWorkerExists = false;
        foreach (var spoolWorker in spoolWorkers)
        {
            if (!spoolWorker.IsWorking)
            {
                if (spoolWorker.SupportedCommands.Any(c => pendingCommandTypes.Contains(c)))
                {
                    freeWorkerExists = true;
                    break;
                }
            }
        }

        return freeWorkerExists;
    }

    /// <summary>
    /// Acts only when commands are pending and no worker is already running a folder command for
    /// this folder. It then returns the first worker that supports a pending type, whether or not
    /// that worker is busy.
    /// </summary>
    protected IImapSpoolWorker GetWorkerForFolderCommands(
        HashSet<ImapCommandTypes> pendingCommandTypes,
        int folderId)
    {
        IImapSpoolWorker workerToStop = null;

        if (pendingCommandTypes.Any() &&
            !spoolWorkers.Any(f => f.Command is OfficeSuite.Mail.Core.Commands.FolderCommand folderCommand && folderCommand.FolderId == folderId))
        {
            foreach (var spoolWorker in spoolWorkers)
            {
                if (
                    spoolWorker.SupportedCommands
                        .Any(c => pendingCommandTypes.Contains(c)))
                {
                    workerToStop = spoolWorker;
                    break;
                }
            }
        }

        return workerToStop;
    }

    /// <summary>
    /// Does nothing when a free worker can already take the selected folder's pending commands.
    /// Otherwise it asks the subclass for a worker to free for the selected folder's IDLE when
    /// nothing is pending, or picks a worker able to run the pending commands. Returns true, with
    /// task set to that worker's StopAsync, when a worker was stopped.
    /// </summary>
    protected bool TryStopWorkerForSelectedFolderId(
        ISynchronizationFolders synchronizationFolders,
        out Task? task)
    {
        task = null;
        var selectedFolderId = synchronizationFolders.SelectedFolderId;
        var inboxFolderId = synchronizationFolders.InboxFolderId;
        var pendingCommandTypes = synchronizationFolders.GetCommandTypes(selectedFolderId);

        if (!HasFreeWorker(pendingCommandTypes))
        {
            IImapSpoolWorker? workerToStop;
            // An empty pending set always fails HasFreeWorker, so this branch is reached whenever
            // nothing is queued for the selected folder.
            if (!pendingCommandTypes.Any())
            {
                workerToStop = GetWorkerToStopToAllowSelectedFolderIdle(selectedFolderId);
            }
            else
            {
                workerToStop = GetWorkerForFolderCommands(pendingCommandTypes, selectedFolderId);
            }

            if (workerToStop != null)
            {
                task = workerToStop.StopAsync(WorkerStopReason.SelectedFolderRequiresWorker);
            }
        }

        return task != null;
    }

    protected abstract IImapSpoolWorker GetWorkerToStopToAllowSelectedFolderIdle(int selectedFolderId);
}
