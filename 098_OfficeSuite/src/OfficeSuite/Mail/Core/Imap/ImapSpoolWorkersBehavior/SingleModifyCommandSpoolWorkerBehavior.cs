/*
 * Chooses the worker to stop so the selected folder can get IDLE, for layouts with one ModifyIndex
 * worker. It first takes any ModifyIndex-capable worker that is not working. Failing that, and
 * only with a selected folder, it takes a working ModifyIndex worker whose IDLE is on a different
 * folder. Otherwise it returns null.
 */
namespace OfficeSuite.Mail.Core.Imap.ImapSpoolWorkersBehavior;

using Commands;

abstract class SingleModifyCommandSpoolWorkerBehavior : BaseSpoolWorkersBehavior
{
    protected SingleModifyCommandSpoolWorkerBehavior(IReadOnlyList<IImapSpoolWorker> spoolWorkers)
        : base(spoolWorkers)
    { }

    protected override IImapSpoolWorker GetWorkerToStopToAllowSelectedFolderIdle(
        int selectedFolderId)
    {
        IImapSpoolWorker workerToStop = null;

        // First check for workers that are not yet started
        for (var i = 0; i < spoolWorkers.Count; ++i)
        {
            // The first ModifyIndex-capable worker that is not working wins at once, before any
            // busy worker is considered.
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
                    // Only a worker in IDLE on another folder is interrupted. Example: with
                    // selected folder 7, a worker idling on folder 3 is chosen, while one idling
                    // on 7 or running a non-IDLE command is left alone.
                    if (spoolWorkers[i].Command is IdleCommand idleCommand &&
                        idleCommand.FolderId != selectedFolderId)
                    {
                        workerToStop = spoolWorkers[i];
                        break;
                    }
                }
            }
        }

        return workerToStop;
    }
}
