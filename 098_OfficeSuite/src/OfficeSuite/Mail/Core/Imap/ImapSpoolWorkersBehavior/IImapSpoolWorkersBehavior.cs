/*
 * Single-method strategy that decides from a WorkerCancellationContext whether to stop a worker,
 * awaited as a task.
 */
using System.Threading;
using System.Threading.Tasks;

namespace OfficeSuite.Mail.Core.Imap.ImapSpoolWorkersBehavior;

internal interface IImapSpoolWorkersBehavior
{
    Task StopWorkerIfNecessary(WorkerCancellationContext context, CancellationToken cancellationToken);
}
