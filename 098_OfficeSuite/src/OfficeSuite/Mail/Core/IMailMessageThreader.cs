using System.Collections.Generic;
using OfficeSuite.Mail.Common.Contracts;
using OfficeSuite.Mail.Storage.Events;

namespace OfficeSuite.Mail.Core
{
    /// <summary>
    /// Provides means for creating the conversation threads of a specific mail account within a partition.
    /// </summary>
    /// <remarks>
    /// This message threader is partition dependant.
    /// A maximum of two threaders can be active per mail account:
    /// 1 - for incoming and 1 - for outgoing.
    /// Outgoing threader instances should only be used when synchronization is not active,
    /// as all threader instances use one set of external files for persisting the thread information.
    /// </remarks>
    internal interface IMailMessageThreader
    {
        /// <summary>
        /// Gets all summary ids for all messages that make up the thread with the provided id.
        /// </summary>
        /// <param name="threadId">The id of the thread for which to get the summary ids.</param>
        /// <returns>A collection with all the summary ids of the specified thread.</returns>
        IEnumerable<ulong> GetSummaryIdsForThread(int threadId);

        /// <summary>
        /// Gets the id of the thread that the message is a part of.
        /// </summary>
        /// <param name="summaryId">The summary id of the message.</param>
        /// <returns>The id of the thread that the message is a part of.</returns>
        int GetThreadId(ulong summaryId);

        /// <summary>
        /// Gets all threads (defined by saved message agregations).
        /// </summary>
        List<MessageThread> GetThreads();

        /// <summary>
        /// Processes the provided newly created message and places it into the appropriate thread.
        /// </summary>
        /// <param name="message">The newly created message that needs to be placed into the appropriate thread.</param>
        void ProcessCreatedMessage(IThreadable message, out ThreadsMergedEventArgs mergedThreadEventArgs);

        /// <summary>
        /// Processes the provided deleted message and updates the threading information.
        /// </summary>
        /// <param name="summaryId">The summary id of the message.</param>
        /// <returns>True if the thread has more messages, false otherwise.</returns>
        /// <remarks>
        /// Due to potential thread splits, this method cannot continue returning a single conversation as result.
        /// </remarks>
        bool ProcessDeletedMessage(ulong summaryId, out int threadId);

        /// <summary>
        /// Processes a message that was rebuilt in order to update its threading information.
        /// </summary>
        /// <param name="message">The rebuilt message.</param>
        /// <param name="oldThreadId">The threadId that this message was purged from (if it was threaded)</param>
        /// <returns>
        /// A boolean value indicating whether the message has a relevant associated parsed header.
        /// </returns>
        bool ProcessRebuiltMessage(IThreadable message, out int oldThreadId);
    }
}
