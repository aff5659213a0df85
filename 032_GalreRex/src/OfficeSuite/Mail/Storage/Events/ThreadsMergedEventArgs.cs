/*
 * Reports a thread merge as the id of the surviving thread and the id of the removed one.
 */
namespace OfficeSuite.Mail.Storage.Events;

public class ThreadsMergedEventArgs(int remainingThreadId, int deletedThreadId) : EventArgs
{
    public int RemainingThreadId { get; } = remainingThreadId;
    public int DeletedThreadId { get; } = deletedThreadId;
}
