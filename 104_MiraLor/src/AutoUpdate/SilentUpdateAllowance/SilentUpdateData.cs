/*
 * Carries whether a silent update should be disabled and an optional reason string.
 */
namespace MiraLor.AutoUpdate.SilentUpdateAllowance
{
    public class SilentUpdateData
    {
        /// <summary>
        /// Chains with an empty reason, so this path never leaves FallbackReason null.
        /// </summary>
        public SilentUpdateData(bool shouldDisableUpdate)
            : this(shouldDisableUpdate, string.Empty)
        { }

        public SilentUpdateData(bool shouldDisableUpdate, string fallbackReason)
        {
            ShouldDisableUpdate = shouldDisableUpdate;
            FallbackReason = fallbackReason;
        }

        public bool ShouldDisableUpdate { get; }

        public string FallbackReason { get; }
    }
}
