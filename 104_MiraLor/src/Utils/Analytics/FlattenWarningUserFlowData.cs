/*
 * Carries the fixed labels for a save-form warning flow, plus the user's premium or free status
 * and a per-instance id.
 */
using MiraLor.AppMode;

namespace MiraLor.Utils.Analytics
{
    public class FlattenWarningUserFlowData
    {
        private readonly IApplicationMode applicationMode;

        /// <summary>
        /// Generated once per instance, so every value read from one object shares the same id.
        /// </summary>
        public Guid TrackingId { get; } = Guid.NewGuid(); // unique id of each instance
        public FlattenWarningUserFlowData(IApplicationMode applicationMode)
        {
            this.applicationMode = applicationMode;
        }
        public string TriggeredBy
        {
            get => "FillAndSignForm";
        }

        public string HintType
        {
            get => "AutomaticEngagementDialog";
        }

        public string Label
        {
            get => "SaveFormWarning";
        }
        public string UserType
        {
            // Read from the application mode each time, so it reflects the current state rather
            // than the state at construction.
            get => applicationMode.IsPremium ? "premium" : "free";
        }
    }
}
