/*
 * Enumerates task lifecycle states, including cancellation with or without requeueing.
 */
namespace OfficeSuite.Mail.Core.Tasks
{
	public enum ExecutionState
	{
		Created,
		Queued,
		Executing,
		Completed,
		Cancelled,
		CancelledAndRequeued
	}
}
