/*
 * Maps a ulong summary id to an int thread id, and a thread id back to summary ids.
 */
using System.Collections.Generic;

namespace OfficeSuite.Mail.Core.ServiceInterfaces;

public interface IMailMessageThreadService
{
    int GetThreadId(ulong summaryId);

    IEnumerable<ulong> GetSummaryIdsForThread(int threadId);
}
