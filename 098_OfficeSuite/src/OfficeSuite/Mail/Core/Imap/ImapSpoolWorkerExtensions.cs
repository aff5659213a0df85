/*
 * Lets a newly queued task preempt a busy IMAP spool worker that supports the task's command type,
 * asking the worker to cancel at the given priority.
 */
using OfficeSuite.Mail.Core.Imap.Commands;
using OfficeSuite.Organizer.Core.Enums;
using OfficeSuite.Organizer.Core.Sync.Commands;
using OfficeSuite.Organizer.Core.Sync.Dispatching;
using OfficeSuite.Organizer.Core.Sync.Priority;

namespace OfficeSuite.Mail.Core.Imap;

internal static class ImapSpoolWorkerExtensions
{
	public static bool RequestCancelIfNecessary(this IImapSpoolWorker worker, IImapCommandMetadata imapCommandMetadata, IBaseCommandTask<ICommand> task, ExecutionPriority priority)
	{
		var result = false;
		if (worker != null && worker.IsWorking && worker.SupportedCommands.Contains(imapCommandMetadata.GetImapCommandType(task.Command)))
		{
			var workerExecutingPriority = worker.ExecutingCommandPriority;
			var taskPriority = task.Priority;
			// Preempts only when the running priority is known and lower than the task's, or
			// whenever the task is Critical; otherwise returns false.
			if ((workerExecutingPriority < taskPriority && workerExecutingPriority != null) || task.Priority == ExecutionPriority.Critical)
			{
				worker.RequestCancel(priority);
				result = true;
			}
		}
		return result;
	}
}
