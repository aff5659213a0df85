/*
 * Event data for one message whose thread id changed, with its old and new ids.
 */
using OfficeSuite.Mail.Storage.Entities;

namespace OfficeSuite.Mail.Core.Messages;

public class ThreadIdChanged : EventArgs
{
    public IMailMessageSummaryLight Message { get; set; }

    public int OldThreadId { get; set; }

    public int NewThreadId { get; set; }
}
