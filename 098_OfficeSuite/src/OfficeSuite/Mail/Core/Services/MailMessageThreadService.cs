using System;
using System.Collections.Generic;
using OfficeSuite.Mail.Common.Contracts;
using OfficeSuite.Mail.Core.ServiceInterfaces;
using OfficeSuite.Mail.Storage.Entities;
using OfficeSuite.Mail.Storage.Events;

namespace OfficeSuite.Mail.Core.Services
{
    /// <summary>
    /// The conversation threads of a remote account: answers thread lookups and feeds created, deleted
    /// and rebuilt messages to the account's threader, raising the merges and removals that result.
    /// One instance serves both roles, so lookups see the threads the processing keeps.
    /// </summary>
    internal class MailMessageThreadService : IMailMessageThreadService, IMailMessageThreadProcessor
    {
        private readonly IMailMessageThreader threader;
        private readonly object sync = new object();

        public MailMessageThreadService(IMailMessageThreader threader)
        {
            this.threader = threader;
        }

        public event EventHandler<ThreadsMergedEventArgs> ThreadsMerged;
        public event EventHandler<ThreadMessagesDeletedEventArgs> MailThreadMessageDeleted;

        public int GetThreadId(ulong summaryId)
        {
            lock (sync)
            {
                return threader.GetThreadId(summaryId);
            }
        }

        public IEnumerable<ulong> GetSummaryIdsForThread(int threadId)
        {
            lock (sync)
            {
                return new List<ulong>(threader.GetSummaryIdsForThread(threadId));
            }
        }

        public void ProcessCreatedMessages(IEnumerable<IThreadable> messages)
        {
            var merges = new List<ThreadsMergedEventArgs>();
            lock (sync)
            {
                foreach (var message in messages)
                {
                    threader.ProcessCreatedMessage(message, out var merged);
                    if (merged != null)
                    {
                        merges.Add(merged);
                    }
                }
            }

            // Raised outside the lock, so a handler may look threads up again.
            foreach (var merged in merges)
            {
                ThreadsMerged?.Invoke(this, merged);
            }
        }

        public void ProcessDeletedMessages(IEnumerable<IMailMessageSummaryLight> messages)
        {
            var deleted = new List<ThreadMessage>();
            lock (sync)
            {
                foreach (var message in messages)
                {
                    if (threader.ProcessDeletedMessage(message.Id, out var threadId))
                    {
                        deleted.Add(new ThreadMessage(threadId, message));
                    }
                }
            }

            if (deleted.Count > 0)
            {
                MailThreadMessageDeleted?.Invoke(this, new ThreadMessagesDeletedEventArgs(deleted));
            }
        }

        /// <summary>
        /// A message that carries its threading data (IThreadable) is threaded again; every message
        /// comes back with the thread it is in afterwards.
        /// </summary>
        public IReadOnlyList<ThreadMessage> ProcessRebuiltMessages(IEnumerable<IMailMessageSummaryLight> messages)
        {
            var result = new List<ThreadMessage>();
            lock (sync)
            {
                foreach (var message in messages)
                {
                    if (message is IThreadable threadable)
                    {
                        threader.ProcessRebuiltMessage(threadable, out _);
                    }

                    result.Add(new ThreadMessage(threader.GetThreadId(message.Id), message));
                }
            }

            return result;
        }
    }
}
