/*
 * Counts how many times each message part id has failed. An unseen id starts at one and goes up by
 * one per repeat, so adding id 7 twice gives 2. An id never added reads as zero.
 */
using System.Collections.Generic;

namespace OfficeSuite.Mail.Core.Indexing
{
    class FailedMessagePartsInfo
    {
        public int GetNumerOfFailures(ulong messagePartId)
        {
            this.failedMessagePartIdsCounter.TryGetValue(messagePartId, out int numberOfFailures); // Fallback is expected
            return numberOfFailures;
        }

        public void Add(ulong messagePartId)
        {
            if (false == this.failedMessagePartIdsCounter.ContainsKey(messagePartId))
            {
                this.failedMessagePartIdsCounter.Add(messagePartId, 1);
            }
            else
            {
                this.failedMessagePartIdsCounter[messagePartId]++;
            }
        }

        private Dictionary<ulong, int> failedMessagePartIdsCounter = new();
    }
}
