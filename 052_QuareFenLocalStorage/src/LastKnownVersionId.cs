/*
 * Running maximum of version ids behind its own lock: SetIfGreater keeps the larger value, so the
 * stored value never drops below its start of 0.
 */
using System;
namespace QuareFen.LocalStorage;

internal class LastKnownVersionId
{
    private readonly object syncRoot = new();
    private long lastKnownVersionId;

    public void SetIfGreater(long versionId)
    {
        lock (syncRoot)
        {
            lastKnownVersionId = Math.Max(lastKnownVersionId, versionId);
        }
    }

    public long Get()
    {
        lock (syncRoot)
        {
            return lastKnownVersionId;
        }
    }
}
