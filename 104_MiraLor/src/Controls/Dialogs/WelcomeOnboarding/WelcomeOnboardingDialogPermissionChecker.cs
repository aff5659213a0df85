/*
 * Decides whether the welcome onboarding dialog should appear and records that it has been shown,
 * using a flag in the application settings repository. Marking it as displayed also marks the
 * welcome dialog as displayed, through that dialog's own checker over the shared settings
 * repository. Both repositories come from the service locator unless they are passed in
 * explicitly.
 */
using CommonServiceLocator;
using MiraLor.Controls.Dialogs.Welcome;
using MiraLor.Settings;
using OfficeSuite.Settings;

namespace MiraLor.Controls.Dialogs.WelcomeOnboarding
{
    /// <summary>
    /// Welcome onboarding should be displayed only once 
    /// </summary>
    public class WelcomeOnboardingDialogPermissionChecker
    {
        private readonly IApplicationSettingsRepository applicationSettingsRepository;
        private readonly ISharedSettingsRepository sharedSettingsRepository;
        
        /// <summary>
        /// The parameterless constructor resolves both repositories from the global service
        /// locator, so the locator must be configured before this is used.
        /// </summary>
        public WelcomeOnboardingDialogPermissionChecker()
            : this(
                ServiceLocator.Current.GetInstance<IApplicationSettingsRepository>(),
                ServiceLocator.Current.GetInstance<ISharedSettingsRepository>())
        {
        }

        public WelcomeOnboardingDialogPermissionChecker(
            IApplicationSettingsRepository applicationSettingsRepository, 
            ISharedSettingsRepository sharedSettingsRepository)
        {
            this.applicationSettingsRepository = applicationSettingsRepository;
            this.sharedSettingsRepository = sharedSettingsRepository;
        }

        public bool ShouldDisplay()
        {
            // True until the stored flag is set; the flag is read from settings on every call, not
            // cached.
            return GetIsWelcomeOnboardingDisplayed() == false;
        }

        public void MarkAsDisplayed()
        {
            // Any failure is swallowed; if the application settings write throws, the welcome
            // dialog is not marked either, because that step runs second.
            try
            {
                applicationSettingsRepository.Write(
                    (IWelcomeOnboardingDialogSettings settings) =>
                    {
                        settings.IsOnboardingDisplayed = true;
                    });

                WelcomeDialogPermissionChecker welcomeDialogChecker = new(sharedSettingsRepository);
                welcomeDialogChecker.MarkAsDisplayed();
            }
            catch
            {
                // ignore
            }
        }
        
        private bool GetIsWelcomeOnboardingDisplayed()
        {
            var reader = applicationSettingsRepository.Read<IWelcomeOnboardingDialogSettings>();
            return reader.IsOnboardingDisplayed;
        }
    }
}
