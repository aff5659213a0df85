using System;

namespace MiraLor.Utils.Analytics
{
    /// <summary>
    /// Where a premium offer flow was started and the screens it went through, carried along the flow
    /// for its analytics events under one tracking id. The Try methods keep the first value given.
    /// </summary>
    public class GA4UserFlowData
    {
        public GA4UserFlowData(string triggerEntrypoint, TriggeredBySource triggeredBy)
        {
            HintType = triggerEntrypoint;
            TriggeredBy = triggeredBy.ToString();
        }

        public static GA4UserFlowData GetEmpty()
        {
            return new GA4UserFlowData(null, TriggeredBySource.not_set);
        }

        public Guid TrackingId { get; set; } = Guid.NewGuid();

        public string TriggeredBy { get; }

        public string HintType { get; private set; }

        public string ScreenName { get; private set; }

        public string Flow { get; private set; }

        public bool TryAddHintType(string hintType)
        {
            if (!string.IsNullOrEmpty(HintType))
            {
                return false;
            }

            HintType = hintType;
            return true;
        }

        public bool TryAddScreenName(string screenName)
        {
            if (!string.IsNullOrEmpty(ScreenName))
            {
                return false;
            }

            ScreenName = screenName;
            return true;
        }

        public bool TryAddFlow(string flow)
        {
            if (!string.IsNullOrEmpty(Flow))
            {
                return false;
            }

            Flow = flow;
            return true;
        }
    }
}
