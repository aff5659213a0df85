/*
 * Holds the trigger passed in at construction and a tracking Guid created once per instance; both
 * are read-only.
 */
using System;

namespace MiraLor.Utils.Analytics
{
    public class AddLinkUserFlowData
    {
        public AddLinkUserFlowData(string triggeredBy)
        {
            this.TriggeredBy = triggeredBy;
        }

        public Guid TrackingId { get; } = Guid.NewGuid();
        public string TriggeredBy { get; }
    }
}
