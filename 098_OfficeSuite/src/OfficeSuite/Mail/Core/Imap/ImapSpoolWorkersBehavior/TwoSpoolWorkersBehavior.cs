/*
 * Splits two workers into worker 0 for Main and Exclusive and worker 1 for ModifyIndex, Upload and
 * Download. StopWorkerIfNecessary stops worker 1 when its IDLE is on a folder other than the
 * active one, or when any of its three types is pending. Otherwise, with a folder selected, it
 * falls back to the base selected-folder logic.
 */
namespace OfficeSuite.Mail.Core.Imap.ImapSpoolWorkersBehavior;

using Commands;
using OfficeSuite.Framework;
using System.Threading;
using System.Threading.Tasks;

class TwoSpoolWorkersBehavior : SingleModifyCommandSpoolWorkerBehavior, IImapSpoolWorkersBehavior
{
    private readonly ILogger logger;

    public TwoSpoolWorkersBehavior(ILogger logger, IReadOnlyList<IImapSpoolWorker> spoolWorkers)
        : base(spoolWorkers)
    {
        this.logger = logger;
        // Overwrites SupportedCommands on the workers passed in; the list needs at least two
        // entries.
        spoolWorkers[0].SupportedCommands = new HashSet<ImapCommandTypes>
        {
            ImapCommandTypes.Main,
            ImapCommandTypes.Exclusive,
        };
        spoolWorkers[1].SupportedCommands = new HashSet<ImapCommandTypes>
        {
            ImapCommandTypes.ModifyIndex,
            ImapCommandTypes.Upload,
            ImapCommandTypes.Download,
        };
    }

    public Task StopWorkerIfNecessary(WorkerCancellationContext context, CancellationToken cancellationToken)
    {
        Task? task = null;
        var synchronizationFolders = context.SynchronizationFolders;
        var accountCommands = context.AccountCommandsContainer;
        var selectedFolderId = context.SynchronizationFolders.SelectedFolderId;

        var pendingCommandTypes = CombineCommandTypes(synchronizationFolders, accountCommands);

        // The active folder is the selected one when its id is positive, else the inbox.
        var activeFolderId = synchronizationFolders.SelectedFolderId > 0
            ? synchronizationFolders.SelectedFolderId
            : synchronizationFolders.InboxFolderId;

        // Pending Main or Exclusive commands do not stop worker 1. Example: with selected 0 and
        // inbox 2, worker 1 idling on folder 2 with only Main pending keeps running.
        if (spoolWorkers[1].Command is IdleCommand idleCommand &&
            (idleCommand.FolderId != activeFolderId ||
            pendingCommandTypes.Contains(ImapCommandTypes.ModifyIndex) ||
            pendingCommandTypes.Contains(ImapCommandTypes.Upload) ||
            pendingCommandTypes.Contains(ImapCommandTypes.Download)))
        {
            task = spoolWorkers[1].StopAsync(WorkerStopReason.CommandQueueRequiresWorker);
        }

        if (task == null &&
            selectedFolderId > 0)
        {
            // task stays null when nothing was stopped, and a completed task is returned instead.
            TryStopWorkerForSelectedFolderId(synchronizationFolders, out task);
        }

        return task ?? Task.CompletedTask;
    }
}
