/*
 * Pairs a trigger label with a tracking Guid that is generated once, when the instance is created.
 */
using System;

namespace MiraLor.Utils.Analytics
{
    public class TriggeredByUserFlowData
    {
        public TriggeredByUserFlowData(string triggeredBy)
        {
            TriggeredBy = triggeredBy;
        }

        public Guid TrackingId { get; } = Guid.NewGuid();

        public string TriggeredBy { get; }
    }
}
