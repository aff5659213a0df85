using OfficeSuite.Mail.Core.ServiceInterfaces;
using System;
using System.Collections.Generic;

namespace OfficeSuite.Mail.Core.Services
{
    /// <summary>
    /// Temporary solution to avoid the need of actively checking if <see cref="IMailMessageThreadService"/>
    /// is null (not registered) during service processing.
    /// </summary>
    internal class NullMailMessageThreadService : IMailMessageThreadService
    {
        /// <summary>
        /// Returns an empty sequence rather than null, so callers can enumerate the result without
        /// a null check.
        /// </summary>
        public IEnumerable<ulong> GetSummaryIdsForThread(int threadId)
        {
            return Array.Empty<ulong>();
        }

        /// <summary>
        /// -1 stands for "no thread" for every summary id.
        /// </summary>
        public int GetThreadId(ulong summaryId) { return -1; }
    }
}
