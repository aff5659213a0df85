/*
 * UWP (Microsoft Store) director for the PDF editor. It passes its dependencies to
 * UwpPostLoadActionsDirector and changes only how an expired subscription is reported.
 */
using System.Windows.Threading;
using MSApp = MiraLor;

namespace PDFEditorApp.PostLoadActions
{
    /// <summary>
    /// Unlike the WPF director, this one keeps no fields of its own, and all of its behaviour
    /// except the expired dialog comes from the Store base.
    /// </summary>
    public class UwpPdfEditorPostLoadActionsDirector : MSApp.WindowsStore.PostloadActions.UwpPostLoadActionsDirector
    {
        /// <summary>
        /// featuredInApp is resolved once here with GetFeaturedInApp, and the base gets that value,
        /// not the provider. A featured in-app that changes later is not seen by this director.
        /// </summary>
        public UwpPdfEditorPostLoadActionsDirector(MSApp.AppMode.ApplicationMode appMode, Dispatcher dispatcher,
            MSApp.PostLoadActions.IAction whatIsNew, MSApp.PostLoadActions.IAction tipOfTheDay,
            MSApp.PostLoadActions.IAction downloadPromotions, MSApp.PostLoadActions.IAction promotions,
            MSApp.Controls.Dialogs.GoPremium.Features.IGeneralPremiumFeatures premiumFeatures,
            MSApp.WindowsStore.Banderols.UwpBanderolsViewModel banderolsViewModel,
            MSApp.WindowsStore.WindowsStoreConnect storeConnect,
            MSApp.WindowsStore.IMicrosoftStore store,
            MSApp.Controls.Dialogs.GoPremium.GoPremiumConfigProvider.IGoPremiumConfigurationProvider uwpGoPremiumConfigurationProvider,
            MSApp.TagManager.Providers.ViewMode.IViewModeConfigurationProvider viewModeConfigurationProvider,
            MSApp.Controls.Dialogs.Trial.TrialAvailability.ITrialAvailability trialAvailability,
            MSApp.BrivoVia.Upgrade.IUpgrader upgrader,
            MSApp.Account.IManageAccount manageAccount,
            MSApp.OfficeSuiteUrl.IOfficeSuiteUrlBuilder officeSuiteUrlBuilder,
            MSApp.TagManager.Providers.InApps.IFeaturedInApp featuredInApp,
            MSApp.DialogServices.IDialogsService dialogsService,
            MSApp.Controls.Dialogs.EmailConsent.IEmailConsentDialogProvider emailConsentDialogProvider,
            OfficeSuite.Settings.ISharedSettingsRepository officeSuiteSettingsRepository,
            MSApp.EULA.IEulaAdmission eulaAdmission,
            MSApp.Controls.Dialogs.Trial.TrialConfigProvider.ITrialWithoutCardConfigProvider trialWithoutCardConfigProvider,
            QuareFen.BrivoVia.IBrivoViaService brivoViaService)
    : base(appMode, dispatcher, whatIsNew, tipOfTheDay, downloadPromotions, promotions, premiumFeatures, banderolsViewModel, storeConnect, store, uwpGoPremiumConfigurationProvider, viewModeConfigurationProvider, trialAvailability, upgrader, manageAccount, officeSuiteUrlBuilder, dialogsService, featuredInApp.GetFeaturedInApp(), eulaAdmission, emailConsentDialogProvider, officeSuiteSettingsRepository, trialWithoutCardConfigProvider, brivoViaService)
        {
        }

        /// <summary>
        /// dialogService is not declared in this class, so it is the member inherited from the
        /// base. Unlike the WPF version, this call returns no task to discard, and the dialog is
        /// shown synchronously as far as this override goes.
        /// </summary>
        protected override void ShowExpiredDialog()
        {
            dialogService.ShowUwpSubscriptionExpiredDialog();
        }
    }
}
