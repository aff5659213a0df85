/*
 * Chooses and builds what the PDF editor does after it loads, for both the WPF and the UWP shells.
 * In the WPF path, WpfPdfEditorPostloadActionsDirectorFactory.Create creates new action objects
 * and a shared CheckoutService, then passes them to PdfEditorPostLoadActionsDirector. The UWP path
 * works the same way through UwpPdfEditorPostLoadActionsDirectorFactory and
 * UwpPdfEditorPostLoadActionsDirector. Each director subclass overrides a few hooks of its base
 * director: dialogs, promos, banderols and subscription setup. The base class decides when those
 * hooks run. In this file, the WPF director also keeps its own references to the banderols view
 * model, dialog service, promo processor and subscription-id processor, so its overrides can use
 * them.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Threading;
using QuareFen.Logging;
using MSApp = MiraLor;
using OfficeSuite.BrivoVia.Data;
using OfficeSuite.BrivoVia.Extensions;
using OfficeSuite.Settings;
using OfficeSuite.TagManager.Trial;
using PDFCommon.Utils;
using PDFEditorApp.Banderols;
using PDFEditorApp.Dialogs;
using PDFEditorApp.InApps;
using PDFEditorApp.InApps.Promos;
using PDFEditorApp.Utils;

namespace PDFEditorApp.PostLoadActions
{
    /// <summary>
    /// WPF director. It hands the base a NullWinBackConfigurationProvider, so win-back
    /// configuration here always comes from that null object and not from an injected provider.
    /// </summary>
    internal class PdfEditorPostLoadActionsDirector : MSApp.PostLoadActionsDirector
    {
        /// <summary>
        /// Promo banderols produced by ShowPdfExtraPromoDialogIfNeeded are added to this view
        /// model. The same instance is also given to the base.
        /// </summary>
        private readonly WpfPdfExtraBanderolsViewModel banderolsViewModel;
        /// <summary>
        /// Used by the overrides for the mandatory-login, expired-subscription and upgrade-offer
        /// dialogs. The same instance is passed to the base as its dialog service.
        /// </summary>
        private readonly PdfEditorDialogService dialogService;
        private readonly PromoProcessor promoProcessor;
        private readonly UpgradableSubscriptionIdProcessor upgradableSubscriptionIdProcessor;

        public PdfEditorPostLoadActionsDirector(MSApp.AppMode.ApplicationMode appMode, MSApp.Partners.PartnerName partner,
            Dispatcher dispatcher, MSApp.PostLoadActions.IAction whatIsNew, MSApp.PostLoadActions.IAction promotions,
            MSApp.PostLoadActions.IAction partnerActivation, MSApp.PostLoadActions.IAction tipOfTheDay,
            MSApp.PostLoadActions.IAction autoLogin, MSApp.PostLoadActions.IAction autoActivation,
            MSApp.Controls.Dialogs.GoPremium.Features.IGeneralPremiumFeatures premiumFeatures,
            WpfPdfExtraBanderolsViewModel banderolsViewModel,
            MSApp.PostLoadActions.BanderolsPresenter banderolsPresenter,
            MSApp.Controls.Dialogs.GoPremium.GoPremiumConfigProvider.IGoPremiumConfigurationProvider goPremiumConfigurationProvider,
            MSApp.Controls.Dialogs.Trial.TrialConfigProvider.ITrialConfigurationProvider trialConfigurationProvider,
            MSApp.TagManager.Providers.ViewMode.IViewModeConfigurationProvider viewModeConfigurationProvider,
            MSApp.Utils.Analytics.IGA4Analytics ga4Analytics,
            MSApp.Controls.Dialogs.Trial.TrialAvailability.ITrialAvailability trialAvailability,
            MSApp.BrivoVia.Upgrade.IUpgrader upgrader,
            MSApp.Controls.Dialogs.PersonalPromo.IPersonalPromoAdmission personalPromoAdmission,
            MSApp.Utils.IFirstStartUpDateProvider firstStartUpDateProvider,
            MSApp.BrivoVia.Features.IProductFeatures productFeatures,
            MSApp.TagManager.Providers.StartupLogin.IStartupLoginConfigurationProvider startupLoginConfigurationProvider,
            PdfEditorDialogService dialogService,
            PromoProcessor promoProcessor,
            UpgradableSubscriptionIdProcessor upgradableSubscriptionIdProcessor,
            MSApp.TagManager.Providers.InApps.IFeaturedInApp featuredInApp,
            MSApp.TagManager.Providers.InApps.IInApps inAppsProvider,
            MSApp.Controls.Dialogs.EmailConsent.IEmailConsentDialogProvider emailConsentDialogProvider,
            ISharedSettingsRepository officeSuiteSettingsRepository,
            MSApp.EULA.IEulaAdmission eulaAdmission,
            QuareFen.BrivoVia.IBrivoViaService brivoViaService,
            MSApp.WebServices.ICheckoutService checkoutService,
            MSApp.Controls.Dialogs.Trial.TrialDurationGetter trialDurationGetter,
            bool isFirstModuleLaunch)
            : base(appMode, partner, dispatcher, whatIsNew, promotions, partnerActivation, tipOfTheDay, autoLogin, autoActivation, premiumFeatures, banderolsViewModel, banderolsPresenter, goPremiumConfigurationProvider, trialConfigurationProvider, viewModeConfigurationProvider, ga4Analytics, trialAvailability, upgrader, personalPromoAdmission, firstStartUpDateProvider, dialogService, productFeatures, new MiraLor.TagManager.Providers.WinBack.NullWinBackConfigurationProvider(), checkoutService, startupLoginConfigurationProvider, featuredInApp, inAppsProvider, officeSuiteSettingsRepository, emailConsentDialogProvider, eulaAdmission, brivoViaService, trialDurationGetter, isFirstModuleLaunch)
        {
            this.banderolsViewModel = banderolsViewModel;
            this.dialogService = dialogService;
            this.promoProcessor = promoProcessor;
            this.upgradableSubscriptionIdProcessor = upgradableSubscriptionIdProcessor;
        }

        /// <summary>
        /// Decides from the OnboardingStarted setting and the login state. If the flag is set and
        /// the user is logged in, the flag is cleared and nothing is shown. If the flag is set and
        /// the user is not logged in, the dialog is shown with source "AfterAppStart", but the flag
        /// is not cleared. So the dialog comes back on every start until a start finds the user
        /// logged in. Example: the flag is set and the user is logged out, so the dialog appears;
        /// on the next start the user is logged in, so the flag is cleared.
        /// </summary>
        protected override void ShowMandatoryLoginAfterPurchaseDialogIfApplicable()
        {
            var showMandatoryLoginAfterPurchaseDialog = SettingsHelper.OnboardingStarted;

            if (showMandatoryLoginAfterPurchaseDialog && ((QuareFen.BrivoVia.IUserProvider)brivoViaService).User.IsLogged)
            {
                showMandatoryLoginAfterPurchaseDialog = false;
                SettingsHelper.OnboardingStarted = false;
                return;
            }

            if (showMandatoryLoginAfterPurchaseDialog && !((QuareFen.BrivoVia.IUserProvider)brivoViaService).User.IsLogged)
            {
                dialogService.ShowSuccessWithMandatoryLogInDialog("AfterAppStart");
            }
        }

        protected override void ShowExpiredDialog()
        {
            // Starts the expired-subscription dialog and returns without awaiting it, so the base
            // flow does not wait for the user to close it.
            Task task = dialogService.ShowWpfSubscriptionExpiredDialog();
            task.Forget();
        }

        /// <summary>
        /// The result tells the caller whether this offer was displayed. An earlier dialog makes it
        /// return false without trying, so two startup dialogs are never stacked here. It returns
        /// true only once the awaited multiple-plans dialog completes without throwing. Any
        /// exception is logged under this class's name and turns into false instead of being
        /// rethrown. The trialNoCardConfig argument is not read.
        /// </summary>
        protected override async Task<bool> ShowUpgradeOfferDialog(bool isOtherDialogDisplayed, TrialWithoutCardConfiguration trialNoCardConfig)
        {
            if (isOtherDialogDisplayed)
            {
                return false;
            }

            bool isDialogDisplayed = false;

            try
            {
                // "App Start" and the GA4 flow data labelled "Comparison table" identify this
                // entry point for analytics.
                await dialogService.ShowWpfMultiplePlansDialog("App Start", new MSApp.Utils.Analytics.GA4UserFlowData("Comparison table", MSApp.Utils.Analytics.TriggeredBySource.NotDefined));
                isDialogDisplayed = true;
            }
            catch (Exception ex)
            {
                string tag = $"{nameof(PdfEditorPostLoadActionsDirector)}";

                Log.WriteError(tag,
                    $"Failed to show features table with ex: {ex}");
            }

            return isDialogDisplayed;
        }

        /// <summary>
        /// Empty on purpose: this director shows no banderol for expiring subscriptions, and the
        /// expiringSubscriptions array is ignored.
        /// </summary>
        protected override void ShowExtendLicenseBanderolIfNeeded(ExpiringSubscription[] expiringSubscriptions)
        {
        }

        /// <summary>
        /// Runs the promo processor once per call. The two parts of its result are independent: a
        /// banderol, if one is returned, goes to the banderols view model. DialogShowed is returned
        /// as is, so the base learns whether a promo dialog was already shown.
        /// </summary>
        protected override bool ShowPdfExtraPromoDialogIfNeeded()
        {
            PromoResult promoResult = promoProcessor.ProcessPromos();
            if (promoResult.Banderol is not null)
            {
                banderolsViewModel.AddBanderol(promoResult.Banderol);
            }

            return promoResult.DialogShowed;
        }

        /// <summary>
        /// Delegates to UpgradableSubscriptionIdProcessor.Process. Any "if needed" check takes
        /// place inside that processor, not here.
        /// </summary>
        protected override void InitializeUpgradableSubscriptionIdIfNeeded()
        {
            upgradableSubscriptionIdProcessor.Process();
        }
    }
}
