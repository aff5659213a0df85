using System.Collections.Generic;
using OfficeSuite.Mail.Common.Contracts;

namespace OfficeSuite.Mail.Core
{
    /// <summary>
    /// Server as a dedicated storage system for partitioned in-memory
    /// threading storage data.
    /// </summary>
    internal interface IMailMessageThreaderStorage
    {
        /// <summary>
        /// Gets the id of the last known thread message.
        /// </summary>
        int LastThreadId { get; }

        /// <summary>
        /// A message is added into a thread that already exists; call AddThread first for a new
        /// thread.
        /// </summary>
        void AddMessage(IThreadable message, MessageThread thread);

        void AddThread(MessageThread thread);

        bool ContainsMessage(IThreadable message);

        /// <summary>
        /// Returns a set, because one message can relate to several existing threads that may then
        /// need merging.
        /// </summary>
        HashSet<MessageThread> FindThreads(IThreadable message);

        MessageThread GetThreadById(int threadId);

        MessageThread GetThreadBySummaryId(ulong summaryId);

        List<MessageThread> GetThreads();

        /// <summary>
        /// threadToMerge is folded into threadToMergeInto, so the argument order decides which
        /// thread survives.
        /// </summary>
        void MergeThreads(MessageThread threadToMergeInto, MessageThread threadToMerge);

        void RemoveMessage(ulong messageId);

        void RemoveThread(int threadId);
    }
}
