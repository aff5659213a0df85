/*
 * Splits three workers into worker 0 for Main and Exclusive, worker 1 for Upload and Download, and
 * worker 2 for ModifyIndex. StopWorkerIfNecessary ends worker 2's IDLE when ModifyIndex commands
 * are pending. Otherwise, with a folder selected, it falls back to the base selected-folder logic.
 */
namespace OfficeSuite.Mail.Core.Imap.ImapSpoolWorkersBehavior;

using Commands;
using OfficeSuite.Framework;
using System.Threading;
using System.Threading.Tasks;

class ThreeSpoolWorkersBehavior : SingleModifyCommandSpoolWorkerBehavior, IImapSpoolWorkersBehavior
{
    private readonly ILogger logger;

    public ThreeSpoolWorkersBehavior(ILogger logger, IReadOnlyList<IImapSpoolWorker> spoolWorkers)
        : base(spoolWorkers)
    {
        spoolWorkers[0].SupportedCommands = new HashSet<ImapCommandTypes>
        {
            ImapCommandTypes.Main,
            ImapCommandTypes.Exclusive,
        };
        spoolWorkers[1].SupportedCommands = new HashSet<ImapCommandTypes>
        {
            ImapCommandTypes.Upload,
            ImapCommandTypes.Download,
        };
        spoolWorkers[2].SupportedCommands = new HashSet<ImapCommandTypes>
                { ImapCommandTypes.ModifyIndex, };

        this.logger = logger;
    }

    public Task StopWorkerIfNecessary(WorkerCancellationContext context, CancellationToken cancellationToken)
    {
        Task? task = null;
        var synchronizationFolders = context.SynchronizationFolders;
        var accountCommands = context.AccountCommandsContainer;
        var selectedFolderId = context.SynchronizationFolders.SelectedFolderId;
        var pendingCommandTypes = CombineCommandTypes(synchronizationFolders, accountCommands);

        // Worker 2 is the only one able to run ModifyIndex, so its IDLE has to end; pending
        // Upload, Download or Main commands do not stop anything here.
        if (pendingCommandTypes.Contains(ImapCommandTypes.ModifyIndex) &&
            spoolWorkers[2].Command is IdleCommand)
        {
            task = spoolWorkers[2].StopAsync(WorkerStopReason.CommandQueueRequiresWorker);
        }

        if (task == null && selectedFolderId > 0)
        {
            // task stays null when nothing was stopped, and a completed task is returned instead.
            TryStopWorkerForSelectedFolderId(synchronizationFolders, out task);
        }

        return task ?? Task.CompletedTask;
    }
}
