/*
 * Provides a thread processor that does nothing, for use when no real one is registered. It also
 * defines the event data and thread/message pair types used by the thread events. Its processing
 * methods ignore their input, and neither event is raised here. Rebuilding therefore always yields
 * an empty list.
 */
using OfficeSuite.Mail.Common.Contracts;
using OfficeSuite.Mail.Core.ServiceInterfaces;
using OfficeSuite.Mail.Storage.Entities;
using OfficeSuite.Mail.Storage.Events;
using System;
using System.Collections.Generic;

namespace OfficeSuite.Mail.Core.Services
{
    /// <summary>
    /// Temporary solution to avoid the need of actively checking if <see cref="IMailMessageThreadProcessor"/>
    /// is null (not registered) during service processing.
    /// </summary>
    internal class NullMailMessageThreadProcessor : IMailMessageThreadProcessor
    {
        /// <summary>
        /// Declared to satisfy the interface. Nothing in this class raises it, so handlers attached
        /// here are never called.
        /// </summary>
        public event EventHandler<ThreadsMergedEventArgs> ThreadsMerged;

        public event EventHandler<ThreadMessagesDeletedEventArgs> MailThreadMessageDeleted;

        public void ProcessCreatedMessages(IEnumerable<IThreadable> messages) { }

        public void ProcessDeletedMessages(IEnumerable<IMailMessageSummaryLight> messages) { }

        /// <summary>
        /// Returns an empty array rather than null, so callers can iterate the result without a
        /// check.
        /// </summary>
        public IReadOnlyList<ThreadMessage> ProcessRebuiltMessages(IEnumerable<IMailMessageSummaryLight> messages)
        {
            return Array.Empty<ThreadMessage>();
        }
    }

    /// <summary>
    /// Carries the thread messages removed by a delete. It stores the caller's list reference as
    /// given.
    /// </summary>
    public class ThreadMessagesDeletedEventArgs : EventArgs
    {
        public ThreadMessagesDeletedEventArgs(List<ThreadMessage> deletedThreadMessages)
        {
            ThreadMessages = deletedThreadMessages;
        }
        public List<ThreadMessage> ThreadMessages { get; }
    }    

    /// <summary>
    /// Pairs a message summary with the id of the thread it belongs to.
    /// </summary>
    public class ThreadMessage
    {
        public ThreadMessage(int threadId, IMailMessageSummaryLight message) 
        {
            ThreadId = threadId;
            Message = message;
        }
        public int ThreadId { get; }
        public IMailMessageSummaryLight Message { get; }
    }
}
