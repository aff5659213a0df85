/*
 * Keeps a failure count per message part id in a dictionary: Add raises a part's count, and
 * GetNumerOfFailures reads it back.
 */
using System.Collections.Generic;


namespace OfficeSuite.Mail.Core.Indexing;

/// <summary>
/// Represents containers wich contains filed messagePartId and it's counter.
/// </summary>
class FailedMessagePartsInfo
{
    Dictionary<int, int> failedMessagePartIdsCounter = new();
    public int GetNumerOfFailures(int messagePartId)
    {
        // An id that was never added yields zero, because TryGetValue leaves the out value at its
        // default.
        failedMessagePartIdsCounter.TryGetValue(messagePartId, out int result);
        return result;
    }
    public void Add(int messagePartId)
    {
        if (!failedMessagePartIdsCounter.ContainsKey(messagePartId))
        {
            failedMessagePartIdsCounter.Add(messagePartId, 1);
        }
        else
        {
            failedMessagePartIdsCounter[messagePartId]++;
        }
    }   
}
