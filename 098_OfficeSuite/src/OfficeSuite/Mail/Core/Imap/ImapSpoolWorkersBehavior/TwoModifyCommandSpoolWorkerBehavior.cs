/*
 * Stopping rules for layouts with two ModifyIndex workers. When ModifyIndex commands are pending,
 * it stops an idling worker and gives up the inbox's IDLE before the selected folder's. When a
 * folder is selected and not yet idling anywhere, it falls back to the base logic. Its worker
 * choice for the selected folder accepts any folder command on another folder, not only IDLE.
 */
namespace OfficeSuite.Mail.Core.Imap.ImapSpoolWorkersBehavior;

using OfficeSuite.Organizer.Core.Sync.Commands;

abstract class TwoModifyCommandSpoolWorkerBehavior : BaseSpoolWorkersBehavior
{
    protected TwoModifyCommandSpoolWorkerBehavior(IReadOnlyList<IImapSpoolWorker> spoolWorkers)
        : base(spoolWorkers)
    { }

    protected override IImapSpoolWorker GetWorkerToStopToAllowSelectedFolderIdle(
        int selectedFolderId)
    {
        IImapSpoolWorker? workerToStop = null;

        // First check for workers that are not yet started
        for (var i = 0; i < spoolWorkers.Count; ++i)
        {
            if (spoolWorkers[i].SupportedCommands.Contains(ImapCommandTypes.ModifyIndex) &&
                !spoolWorkers[i].IsWorking)
            {
                workerToStop = spoolWorkers[i];
                break;
            }
        }

        if (workerToStop == null &&
            selectedFolderId > 0)
        {
            for (var i = 0; i < spoolWorkers.Count; ++i)
            {
                if (spoolWorkers[i].SupportedCommands.Contains(ImapCommandTypes.ModifyIndex) &&
                    spoolWorkers[i].IsWorking)
                {
                    // Any folder command on a different folder qualifies, compared as ulong.
                    // Example: with selected folder 7, a worker running a command on folder 3 is
                    // chosen.
                    if (spoolWorkers[i].Command is IFolderCommand folderCommand &&
                        folderCommand.FolderId != (ulong)selectedFolderId)
                    {
                        workerToStop = spoolWorkers[i];
                        break;
                    }
                }
            }
        }

        return workerToStop;
    }

    public Task StopWorkerIfNecessary(WorkerCancellationContext context, CancellationToken cancellationToken)
    {
        Task? task = null;
        var synchronizationFolders = context.SynchronizationFolders;
        var accountCommands = context.AccountCommandsContainer;
        var selectedFolderId = context.SynchronizationFolders.SelectedFolderId;

        var pendingCommandTypes = CombineCommandTypes(synchronizationFolders, accountCommands);

        if (pendingCommandTypes.Contains(ImapCommandTypes.ModifyIndex))
        {
            // Example: with inbox 1 and selected folder 5 both idling, the inbox worker is stopped
            // and folder 5 keeps IDLE; the result is null when neither folder is idling.
            var workerToStop = GetLowestPriorityWorkerInIdle(
                synchronizationFolders.InboxFolderId,
                selectedFolderId);

            if (workerToStop != null)
            {
                task = workerToStop.StopAsync(WorkerStopReason.CommandQueueRequiresWorker);
            }
        }

        // Skipped when some worker already idles on the selected folder, since that folder needs
        // no further worker for IDLE.
        if (task == null && selectedFolderId > 0 && !IsSelectedFolderAlreadyInIdle(selectedFolderId))
        {
            TryStopWorkerForSelectedFolderId(synchronizationFolders, out task);
        }

        return task ?? Task.CompletedTask;
    }
}
