/*
 * Task lifecycle states, numbered 0 to 5 in declared order.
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
