namespace OfficeSuite.Mail.Core;

using System.Collections.Generic;
using System.Linq;
using OfficeSuite.Framework;
using OfficeSuite.Mail.Common.Contracts;
using OfficeSuite.Mail.Storage.Events;
using OfficeSuite.Mail.Core;
using OfficeSuite.Organizer.Common.Interfaces;

internal class MailMessageThreader : IMailMessageThreader
{
    private readonly ILogger logger;
    private readonly IMailMessageThreaderStorage storage;

    public MailMessageThreader(
        IMailMessageThreaderStorage storage, ILogger logger)
    {
        this.storage = storage;
        this.logger = logger;
    }

    /// <summary>
    /// Gets all the messages grouped into threads.
    /// </summary>
    /// <returns>A collection of the threads.</returns>
    public List<MessageThread> GetThreads()
        => storage.GetThreads();

    /// <summary>
    /// Gets the message Threads in which the message exists.
    /// </summary>
    /// <param name="message">The message to search for.</param>
    /// <returns>Zero or many MessageThread instances.</returns>
    internal HashSet<MessageThread> FindThreads(IThreadable message)
        => storage.FindThreads(message);

    /// <summary>
    /// Gets the id of the thread that contains the message that is presented by the <paramref name="summaryId"/> parameter.
    /// </summary>
    /// <param name="summaryId">The id of the message summary.</param>
    /// <returns>The id of the thread the message belongs to, or -1 if there is none.</returns>
    public int GetThreadId(ulong summaryId)
    {
        return storage.GetThreadBySummaryId(summaryId)?.Id ?? -1;
    }

    /// <summary>
    /// Gets the ids of all messages included in the thread.
    /// </summary>
    /// <param name="threadId">The Id of the thread.</param>
    /// <returns>All the message ids in the thread.</returns>
    public IEnumerable<ulong> GetSummaryIdsForThread(int threadId)
    {
        IEnumerable<ulong> result = Enumerable.Empty<ulong>();
        MessageThread thread = storage.GetThreadById(threadId);

        if (thread != null)
        {
            // The ids are copied into an array so callers are not affected when the thread changes
            // later.
            result = thread.Messages
                .Select(m => m.Id)
                .ToArray();
        }

        return result;
    }

    /// <summary>
    /// This method either creates a new thread for a new message that did not any siblings in any existing threads,
    /// or appends the message to a thread, if it is a direct or indirect sibling of it.
    /// If the message belongs to several threads, they are merged into the first one.
    /// </summary>
    /// <param name="message">The message that has been created.</param>
    public void ProcessCreatedMessage(
        IThreadable message,
        out ThreadsMergedEventArgs threadMergedEventArgs)
    {
        threadMergedEventArgs = null;

        // if the message isn't already proccessed and added in the threads...
        if (!storage.ContainsMessage(message))
        {
            // Find all existing threads that the message belongs to.
            MessageThread thread;
            // Several matching threads mean the message links them together, so they are merged
            // below.
            HashSet<MessageThread> existingThreads = storage.FindThreads(message);

            // If the message belongs to one or more threads, add it to the first one
            if (existingThreads.Any())
            {
                // HashSet order is not defined, so the thread chosen as base can be any of the
                // matches.
                thread = existingThreads.First();
            }
            else
            {
                // If the message does not belong to any thread, create a new thread and add it to it..
                // The new id will just be one more than the last thread id on ThreadMap (threads order id does not matter)
                thread = new MessageThread(storage.LastThreadId + 1, message.ThreadUid, message.NormalizedSubject);
                // The thread is stored before the message is added, because AddMessage refers to
                // it.
                storage.AddThread(thread);
            }

            // In any case, add the currently processed message to its initially determined thread.
            storage.AddMessage(message, thread);

            // If the message belongs to more than one thread, merge them. The first one will be the base thread.
            IEnumerable<MessageThread> newPartOfThreads = existingThreads.Except(new MessageThread[] { thread });
            // Each merged thread is folded into the base. Only the last merge is reported through
            // threadMergedEventArgs, so if three or more threads match, the earlier merges produce
            // no event.
            if (newPartOfThreads.Any())
            {
                foreach (var item in newPartOfThreads)
                {
                    storage.MergeThreads(thread, item);

                    threadMergedEventArgs = new ThreadsMergedEventArgs(thread.Id, item.Id);
                }
            }
        }
    }

    /// <summary>
    /// Returns true and the thread id when the message was threaded. The id is still returned when
    /// the thread was removed because it became empty.
    /// </summary>
    public bool ProcessDeletedMessage(ulong summaryId, out int threadId)
    {
        threadId = -1;

        MessageThread deletedMessageThread = storage.GetThreadBySummaryId(summaryId);
        if (deletedMessageThread != null)
        {
            // remove the deleted message from threads
            storage.RemoveMessage(summaryId);

            // if the message was isolated in its thread, remove whole thread
            if (deletedMessageThread.Messages.Count == 0)
            {
                storage.RemoveThread(deletedMessageThread.Id);
            }

            threadId = deletedMessageThread.Id;
        }

        return threadId >= 0;
    }

    public bool ProcessRebuiltMessage(IThreadable message, out int oldThreadId)
    {
        oldThreadId = -1;
        bool messageThreadChanged = false;

        // check if the thread for the message was changed
        int oldMessageThreadId = storage.GetThreadBySummaryId(message.Id)?.Id ?? 0;
        // FindThreads may still include the message's current thread, so an unchanged message
        // compares equal and is left alone.
        int newMessageThreadId = storage.FindThreads(message)?.FirstOrDefault()?.Id ?? 0;
        if (oldMessageThreadId != newMessageThreadId)
        {
            if (oldMessageThreadId > 0)
            {
                // The message is removed first so that ProcessCreatedMessage does not skip it
                // because it is already contained.
                this.ProcessDeletedMessage(message.Id, out oldThreadId);
            }

            // Any merge caused by the re-add is not reported to the caller.
            ProcessCreatedMessage(message, out var threadMergedEventArgs);

            messageThreadChanged = true;
        }

        return messageThreadChanged;
    }
}
