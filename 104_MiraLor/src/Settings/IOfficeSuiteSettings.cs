/*
 * Root of the suite-wide settings. Each member except MigrateVersion is a nested settings
 * interface, covering dialogs, promotions, store purchases, collaboration, trial availability,
 * win-back, display, startup login, cross-promo, tag manager, translation, platform warning and
 * rate-us.
 */
using MiraLor.Settings.UWP;

namespace MiraLor.Settings
{
    public interface IOfficeSuiteSettings
    {
        IOldWelcomeDialogSettings WelcomeDialog { get; set; }

        IOldGoPremiumDialogSettings GoPremium { get; set; }

        IOldPromotionsSettings Promotions { get; set; }

        IOldTrialDialogSettings TrialDialog { get; set; }

        IOldGeneralOfficeSettings GeneralOfficeSettings { get; set; }

        IOldMicrosoftStoreSettings MicrosoftStoreSettings { get; set; }

        IOldCollaborationSettings Collaboration { get; set; }

        IOldTrialAvailabilitiesSettings TrialSettings { get; set; }

        IOldWinBackSettings WinBackSettings { get; set; }

        IDisplaySettings Display { get; set; }

        /// <summary>
        /// This is the only plain value on the root; it is an integer used for migration.
        /// </summary>
        int MigrateVersion { get; set; }

        IOldStartupLoginSettings StartupLoginSettings { get; set; }

        IOldCrossPromoSettings CrossPromoSettings { get; set; }

        IOldTagManagerSettings TagManagerSettings { get; set; }

        IOldTranslationSettings TranslationSettings { get; set; }

        IOldPlatformWarningSettings PlatformWarningSettings { get; set; }

        IOldRateUsSettings RateUsSettings { get; set; }
    }
}
