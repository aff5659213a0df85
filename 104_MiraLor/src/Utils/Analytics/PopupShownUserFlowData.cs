/*
 * Carries the fields of a popup-shown analytics event: a tracking id, what triggered it, the
 * screen, the hint type, and a user type read from the application mode.
 */
using System;
using MiraLor.AppMode;

namespace MiraLor.Utils.Analytics
{
    public class PopupShownUserFlowData
    {
        private readonly IApplicationMode applicationMode;

        /// <summary>
        /// The short form creates a fresh Guid for each instance and fixes the hint type to
        /// AutomaticEngagementDialog.
        /// </summary>
        public PopupShownUserFlowData(string triggeredBy, string screenName, IApplicationMode applicationMode)
            : this(Guid.NewGuid(), triggeredBy, screenName, "AutomaticEngagementDialog", applicationMode)
        {
        }

        public PopupShownUserFlowData(Guid trackingId, string triggeredBy, string screenName, string hintType, IApplicationMode applicationMode)
        {
            TrackingId = trackingId;
            TriggeredBy = triggeredBy;
            ScreenName = screenName;
            HintType = hintType;
            this.applicationMode = applicationMode;
        }

        public string HintType { get; }

        public string TriggeredBy { get; }

        public string ScreenName { get; }

        /// <summary>
        /// Evaluated on every read, so it reflects the application mode's premium state at that
        /// moment, not at construction.
        /// </summary>
        public string UserType { get { return applicationMode.IsPremium ? "premium" : "free"; } }

        public Guid TrackingId { get; }
    }
}
