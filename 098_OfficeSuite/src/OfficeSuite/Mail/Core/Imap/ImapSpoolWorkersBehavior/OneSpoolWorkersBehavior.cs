/*
 * Puts every command type on a single worker. StopWorkerIfNecessary stops that worker when it is
 * idling on a folder other than the active one, or when anything at all is pending. Only if
 * nothing was stopped and a folder is selected does it fall back to the base selected-folder
 * logic.
 */
namespace OfficeSuite.Mail.Core.Imap.ImapSpoolWorkersBehavior;

using Commands;
using OfficeSuite.Framework;
using System.Threading;
using System.Threading.Tasks;

class OneSpoolWorkersBehavior : SingleModifyCommandSpoolWorkerBehavior, IImapSpoolWorkersBehavior
{
    private readonly ILogger logger;

    public OneSpoolWorkersBehavior(ILogger logger, IReadOnlyList<IImapSpoolWorker> spoolWorkers)
        : base(spoolWorkers)
    {
        spoolWorkers[0].SupportedCommands = new HashSet<ImapCommandTypes>
        {
            ImapCommandTypes.Main,
            ImapCommandTypes.Exclusive,
            ImapCommandTypes.Upload,
            ImapCommandTypes.Download,
            ImapCommandTypes.ModifyIndex,
        };

        this.logger = logger;
    }

    public Task StopWorkerIfNecessary(WorkerCancellationContext context, CancellationToken cancellationToken)
    {
        Task? task = null;
        var synchronizationFolders = context.SynchronizationFolders;
        var accountCommands = context.AccountCommandsContainer;
        var selectedFolderId = context.SynchronizationFolders.SelectedFolderId;

        var pendingCommandTypes = CombineCommandTypes(synchronizationFolders, accountCommands);
        // The active folder is the selected one when its id is positive, else the inbox; for
        // example, selected 0 and inbox 3 give 3.
        var activeFolderId = synchronizationFolders.SelectedFolderId > 0
            ? synchronizationFolders.SelectedFolderId
            : synchronizationFolders.InboxFolderId;

        // Any pending type forces the stop, because the only worker has to leave IDLE to run it.
        if (spoolWorkers[0].Command is IdleCommand idleCommand &&
            (idleCommand.FolderId != activeFolderId || pendingCommandTypes.Count > 0))
        {
            task = spoolWorkers[0].StopAsync(WorkerStopReason.CommandQueueRequiresWorker);
        }

        if (task == null &&
            selectedFolderId > 0)
        {
            // The bool result is ignored; task stays null when no worker was stopped.
            TryStopWorkerForSelectedFolderId(synchronizationFolders, out task);
        }

        // Returns a completed task when nothing was stopped, so callers can always await the
        // result.
        return task ?? Task.CompletedTask;
    }
}
