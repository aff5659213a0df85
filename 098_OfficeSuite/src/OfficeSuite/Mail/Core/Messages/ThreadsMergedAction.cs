/*
 * Event data for merged threads, holding two account items, the thread kept and the thread
 * deleted, each set once in the constructor.
 */
using OfficeSuite.Organizer.Common.Data;

namespace OfficeSuite.Mail.Core.Messages;

public class ThreadsMergedAction : EventArgs
{
    public ThreadsMergedAction(AccountItem remainingThreadId, AccountItem deletedThreadId)
    {
        RemainingThreadId = remainingThreadId;
        DeletedThreadId = deletedThreadId;
    }

    public AccountItem RemainingThreadId { get; }

    public AccountItem DeletedThreadId { get; }
}
