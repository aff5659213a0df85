/*
 * Queues actions for untagged IMAP responses. It has a DeferredExecution switch and calls to run
 * or clear the queue.
 */
using System;
using MailKit.Net.Imap;

namespace OfficeSuite.Mail.Core.Imap;

public interface IUntaggedResponseExecutor
{
    void ExecuteQueue();
    void ClearQueue();
    bool DeferredExecution { get; set; }
    void Enqueue(Action action);
}
