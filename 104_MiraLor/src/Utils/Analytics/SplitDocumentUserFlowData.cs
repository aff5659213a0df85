/*
 * Record of a split-document analytics event: the caller supplies the tracking id, the trigger,
 * and an option name with its value. These are stored unchanged and exposed read-only.
 */
using System;

namespace MiraLor.Utils.Analytics
{
    public class SplitDocumentUserFlowData
    {
        public SplitDocumentUserFlowData(Guid trackingId, string triggeredBy, string option, string optionValue)
        {
            TrackingId = trackingId;
            TriggeredBy = triggeredBy;
            Option = option;
            OptionValue = optionValue;
        }

        public Guid TrackingId { get; }

        public string TriggeredBy { get; }

        public string Option { get; }

        public string OptionValue { get; }
    }
}
