using OfficeSuite.TagManager.RateUs;

namespace MiraLor.HappyFlow
{
    /// <summary>
    /// One-time migration from legacy properties on <c>IRateUsSettings</c> to
    /// <see cref="HappyFlowState"/>.
    /// </summary>
    public interface IHappyFlowStateMigration
    {
        /// <summary>
        /// Copies legacy rate-us values into the happy-flow state; meant to run once.
        /// </summary>
        void MigrateLegacyState(RateUsConfiguration configuration);
    }
}
