namespace MiraLor.AppMode.ViewModeConfigProvider
{
    using System;
    using MiraLor.TagManager.Providers;
    using MiraLor.TagManager.Providers.ViewMode;
    using OfficeSuite.TagManager.ViewMode;

    /// <summary>
    ///     Onboarding config provider that keeps onboarding disabled. Implements
    ///     <see cref="MiraLor.TagManager.Providers.ViewMode.IOnboardingConfigurationProvider" /> and always provides
    ///     a configuration with every onboarding option turned off.
    /// </summary>
    public class DisabledOnboardingConfigProvider : IOnboardingConfigurationProvider
    {
        #region IChangeable

        /// <inheritdoc />
        public event EventHandler Changed;

        #endregion

        #region IOnboardingConfigurationProvider

        /// <inheritdoc />
        public IOnboardingConfiguration GetOnboardingConfig()
        {
            // All three options false; Changed is never raised because this configuration never
            // changes.
            return new OnboardingConfiguration(false, false, false);
        }

        #endregion
    }
}
