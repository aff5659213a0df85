/*
 * Keeps the shared bookkeeping for mail threading: one map from a message's summary id to its
 * thread and one from thread id to thread. Public add and remove methods update these maps and
 * then call virtual hooks, so subclasses can keep their own indexes in step. Finding and merging
 * threads are left to subclasses.
 */
namespace OfficeSuite.Mail.Core;

using OfficeSuite.Mail.Common.Contracts;
using System.Collections.Generic;
using System.Linq;
using OfficeSuite.Organizer.Common.Interfaces;
using System.Runtime.CompilerServices;

internal abstract class MailMessageThreaderStorageBase : IMailMessageThreaderStorage
{
    /// <summary>
    /// Each message summary id maps to one thread; AddMessage uses Dictionary.Add, which throws
    /// when the id is already present.
    /// </summary>
    protected Dictionary<ulong, MessageThread> summaryIdToThreadMap = [];
    protected Dictionary<int, MessageThread> threadsMap = [];

    public abstract HashSet<MessageThread> FindThreads(IThreadable message);
    public abstract void MergeThreads(MessageThread threadToMergeInto, MessageThread threadToMerge);

    public bool ContainsMessage(IThreadable message)
    {
        if (summaryIdToThreadMap.ContainsKey(message.Id))
        {
            return true;
        }

        return false;
    }

    public MessageThread GetThreadBySummaryId(ulong summaryId)
    {
        MessageThread thread;
        if (summaryIdToThreadMap.TryGetValue(summaryId, out thread))
        {
            return thread;
        }

        return null;
    }

    public MessageThread GetThreadById(int threadId)
    {
        MessageThread thread;
        if (threadsMap.TryGetValue(threadId, out thread))
        {
            return thread;
        }

        return null;
    }

    public void AddThread(MessageThread thread)
    {
        threadsMap.Add(thread.Id, thread);
        // Records the id of the most recently added thread, not necessarily the largest; on a
        // duplicate id, Add above throws first and LastThreadId stays unchanged.
        LastThreadId = thread.Id;
        OnThreadAdded(thread);
    }

    protected virtual void OnThreadAdded(MessageThread thread)
    {

    }

    public void AddMessage(IThreadable message, MessageThread thread)
    {
        // The map and Messages are updated before the hook, so OnMessageAdded sees the message
        // already in its thread.
        summaryIdToThreadMap.Add(message.Id, thread);
        thread.Messages.Add(message);
        OnMessageAdded(message, thread);
    }

    protected virtual void OnMessageAdded(IThreadable message, MessageThread thread)
    {

    }

    public int LastThreadId { get; private set; }

    public List<MessageThread> GetThreads()
    {
        return threadsMap.Values.ToList();
    }

    public void RemoveThread(int threadId)
    {
        MessageThread foundThread = GetThreadById(threadId);
        if (foundThread != null)
        {
            // Hooks run while each message is still in the thread's Messages, unlike
            // RemoveMessage, which removes the message first.
            foreach (IThreadable message in foundThread.Messages)
            {
                summaryIdToThreadMap.Remove(message.Id);
                OnMessageRemoved(message, foundThread);
            }
            threadsMap.Remove(foundThread.Id);
            OnThreadRemoved(foundThread);
        }
    }

    protected virtual void OnMessageRemoved(IThreadable message, MessageThread thread)
    {

    }

    protected virtual void OnThreadRemoved(MessageThread thread)
    {

    }

    public void RemoveMessage(ulong messageId)
    {
        MessageThread foundThread = GetThreadBySummaryId(messageId);
        if (foundThread != null)
        {
            IThreadable message = foundThread.Messages.FirstOrDefault(x => x.Id == messageId);
            if (message != null)
            {
                // Removing from Messages before OnMessageRemoved lets the hook see only the
                // remaining messages; an unknown id leaves everything unchanged.
                foundThread.Messages.Remove(message);
                summaryIdToThreadMap.Remove(message.Id);
                OnMessageRemoved(message, foundThread);
            }
        }
    }
}
