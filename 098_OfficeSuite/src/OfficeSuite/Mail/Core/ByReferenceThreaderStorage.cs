/*
 * Groups mail messages into threads by the message ids they reference, keeping a case-insensitive
 * index from each referenced id to the threads whose messages cite it. The base class's AddMessage
 * calls OnMessageAdded, which registers the message's ids. FindThreads reads that index and keeps
 * only threads whose normalized subject matches. MergeThreads repoints index and summary entries
 * from one thread to another, and OnMessageRemoved prunes entries that no remaining message still
 * needs.
 */
namespace OfficeSuite.Mail.Core;

using OfficeSuite.Mail.Common.Contracts;
using System;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Uses Message-Id, In-Reply-To and References headers of an email message.
/// Groups messages by normalized subject + RFC 2822 Message-Id and referenced messages.
/// </summary>
internal class ByReferenceThreaderStorage : MailMessageThreaderStorageBase
{
    /// <summary>
    /// Keys compare ignoring case, so "&lt;A@x&gt;" and "&lt;a@x&gt;" share one list; one id can
    /// map to several threads, for instance threads with different subjects.
    /// </summary>
    private Dictionary<string, List<MessageThread>> messageIdToThreadMap = new Dictionary<string, List<MessageThread>>(StringComparer.OrdinalIgnoreCase);

    /// <summary>
    /// Find threads which should contain the message.
    /// </summary>
    /// <param name="message">Message to find threads for.</param>
    /// <returns>Matching threads, or an empty set if no such thread exists.</returns>
    public override HashSet<MessageThread> FindThreads(IThreadable message)
    {
        // A set is used because several related ids can lead to the same thread; ids "<a>" and
        // "<b>" both mapping to T1 yield T1 once.
        var output = new HashSet<MessageThread>();
        for (int i = 0; i < message.RelatedMessageIds.Length; i++)
        {
            string relatedMessageId = message.RelatedMessageIds[i];

            if (!string.IsNullOrEmpty(relatedMessageId) &&
                messageIdToThreadMap.TryGetValue(relatedMessageId, out var threads))
            {
                foreach (var thread in threads)
                {
                    // An id match alone is not enough: with "<a>" mapped to T1 ("Budget") and T2
                    // ("Lunch"), a message with subject "budget" gets only T1.
                    if (message.NormalizedSubject.Equals(thread.NormalizedSubject, StringComparison.OrdinalIgnoreCase))
                    {
                        output.Add(thread);
                    }
                }
            }
        }

        return output;
    }

    protected override void OnMessageAdded(IThreadable message, MessageThread thread)
    {
        // The base hook runs first; then each non-empty related id gets this thread listed once,
        // with duplicates checked by thread Id rather than by reference.
        base.OnMessageAdded(message, thread);

        for (int i = 0; i < message.RelatedMessageIds.Length; i++)
        {
            string relatedMessageId = message.RelatedMessageIds[i];

            if (!string.IsNullOrEmpty(relatedMessageId))
            {
                if (!messageIdToThreadMap.ContainsKey(relatedMessageId))
                {
                    // Start an empty list the first time an id is seen so the indexer lookup below
                    // always finds the key.
                    messageIdToThreadMap.Add(relatedMessageId, []);
                }
                var threads = messageIdToThreadMap[relatedMessageId];
                if (!threads.Any(x => x.Id == thread.Id))
                {
                    threads.Add(thread);
                }
            }
        }
    }

    public override void MergeThreads(MessageThread threadToMergeInto, MessageThread threadToMerge)
    {
        for (int i = 0; i < threadToMerge.Messages.Count; i++)
        {
            IThreadable msg = threadToMerge.Messages[i];

            // Messages are appended to the target in order; summaryIdToThreadMap is repointed
            // below so later lookups by summary id land on the surviving thread.
            threadToMergeInto.Messages.Add(msg);

            for (int j = 0; j < msg.RelatedMessageIds.Length; j++)
            {
                var relatedMessageId = msg.RelatedMessageIds[j];
                if (!string.IsNullOrEmpty(relatedMessageId) &&
                    messageIdToThreadMap.TryGetValue(relatedMessageId, out var threads))
                {
                    // Swap the merged thread for the target in each id list, adding the target
                    // only if absent so a list holds it once.
                    if (threads.Contains(threadToMerge))
                    {
                        threads.Remove(threadToMerge);
                    }

                    if (!threads.Contains(threadToMergeInto))
                    {
                        threads.Add(threadToMergeInto);
                    }
                }
            }
            summaryIdToThreadMap[msg.Id] = threadToMergeInto;
        }

        // The merged thread leaves threadsMap directly rather than through RemoveThread, so its
        // messages get no OnMessageRemoved call and their already repointed index entries stay;
        // OnThreadRemoved still runs for subclass cleanup.
        threadsMap.Remove(threadToMerge.Id);

        OnThreadRemoved(threadToMerge);
    }

    protected override void OnMessageRemoved(IThreadable message, MessageThread thread)
    {
        base.OnMessageRemoved(message, thread);

        // Pruning is skipped while the thread still holds another message with the same MessageId,
        // compared ignoring case; a message without a MessageId always goes on to prune its
        // related ids.
        if (string.IsNullOrEmpty(message.MessageId)
            || !thread.Messages.Any(x => string.Compare(x.MessageId, message.MessageId, StringComparison.OrdinalIgnoreCase) == 0))
        {
            if (!string.IsNullOrEmpty(message.MessageId) &&
                messageIdToThreadMap.TryGetValue(message.MessageId, out var messageIdThreads))
            {
                if (messageIdThreads.Contains(thread))
                {
                    messageIdThreads.Remove(thread);
                }
                // Drop an empty list so a key present in the map always has at least one thread.
                if (!messageIdThreads.Any())
                {
                    messageIdToThreadMap.Remove(message.MessageId);
                }
            }

            // Each referenced id is unlinked from a thread only when no message left in that
            // thread still cites it.
            foreach (var relatedMessageId in message.RelatedMessageIds)
            {
                if (!string.IsNullOrEmpty(relatedMessageId) &&
                       relatedMessageId != message.MessageId && // don't remove the current message, because we need to remove its thread mapping if no message with that id exists
                       messageIdToThreadMap.TryGetValue(relatedMessageId, out var referenceThreads))
                {
                    // Iterate over a copy because threads are removed from referenceThreads inside
                    // the loop, which would break enumeration of the live list.
                    foreach (var referenceThread in referenceThreads.ToList())
                    {
                        // A thread with no messages left never keeps the mapping.
                        if (referenceThread.Messages.Any() &&
                            referenceThread.Messages.Any(m => m.RelatedMessageIds.Any(id => string.Compare(id, relatedMessageId, StringComparison.OrdinalIgnoreCase) == 0)))
                        {
                            // another message in the same thread needs the mapping
                            continue;
                        }

                        referenceThreads.Remove(referenceThread);
                    }
                    if (!referenceThreads.Any())
                    {
                        messageIdToThreadMap.Remove(relatedMessageId);
                    }
                }
            }
        }
    }
}
