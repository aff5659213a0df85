/*
 * Decides which startup dialogs, banners and trial actions to run once a document has loaded, on
 * top of the sideloading post-load director. ExecuteInitializationActions counts the startup, then
 * ExcecuteActions runs a fixed sequence: partner or auto-trial handling, banners, MSI cleanup,
 * onboarding, winback, loyalty promo, tip of the day, the GalleTra promotion, account-mode
 * dialogs, what's new, login, promotions, email consent and analytics. Each step's "displayed"
 * flag feeds the conditions of later steps, so one startup does not stack competing dialogs. The
 * one-off upsell configuration switches several of these branches. The
 * isAutoTrialEndedDialogDisplayed field is shared with ShowUpgradeOfferDialog and only suppresses
 * the upgrade offer if it is set before that override runs.
 */
using System.Threading;
using System.Threading.Tasks;
using QuareFen.Core;
using QuareFen.Core.Contracts.Interfaces;
using QuareFen.Logging;
using QuareFen.Monetization;
using QuareFen.Monetization.Premium;
using QuareFen.BrivoVia;
using QuareFen.TagManager.Configurations;
using QuareFen.Wpf.Windows;
using MiraLor.Banderols.UI;
using MiraLor.Banderols.UI.ExtendLicenseBanderol;
using MiraLor.Banderols.UI.StandaloneTrialBanderols;
using MiraLor.Controls.Dialogs;
using MiraLor.Controls.Dialogs.EmailConsent;
using MiraLor.Controls.Dialogs.GoPremium;
using MiraLor.Controls.Dialogs.GoPremium.FunctionalitySupport;
using MiraLor.Controls.Dialogs.GoPremium.Features;
using MiraLor.Controls.Dialogs.GalleTraPromo;
using MiraLor.Controls.Dialogs.MsiToMsixMigration;
using MiraLor.Controls.Dialogs.OneOffUpsell;
using MiraLor.Controls.Dialogs.TipOfTheDay;
using MiraLor.Controls.Dialogs.Trial;
using MiraLor.Controls.Dialogs.Trial.TrialAvailability;
using MiraLor.Controls.Dialogs.Winback;
using MiraLor.DialogServices;
using MiraLor.DialogServices.Parameters;
using MiraLor.DialogServices.Results;
using MiraLor.Installations;
using MiraLor.Logging;
using MiraLor.BrivoVia.Upgrade;
using MiraLor.BrivoVia.Upgrade.StandaloneTrial;
using MiraLor.Partners;
using MiraLor.PostLoadActions;
using MiraLor.Settings;
using MiraLor.TagManager.Providers;
using MiraLor.TagManager.Providers.LoyaltyPromo;
using MiraLor.TagManager.Providers.ViewMode;
using MiraLor.Utils;
using MiraLor.Utils.Analytics;
using OfficeSuite;
using OfficeSuite.Settings;
using OfficeSuite.TagManager.Trial;
using OfficeSuite.TagManager.ViewMode;
using OfficeSuite.TagManager.WinBack;
using OfficeSuite.DependencyInjection;
using QuareFen.Core.Contracts;
using System;

namespace MiraLor;

public class DraraTorPostLoadActionsDirector
    : MiraLor.PostLoadActions.SideloadingPostLoadActionsDirector
    {
        private readonly MiraLor.Banderols.UI.WpfBanderolsViewModel banderolsViewModel;
        private readonly MiraLor.TagManager.Providers.DraraTorTagManagerConfigProvider mtmConfigsProvider;
        private readonly MiraLor.Controls.Dialogs.GalleTraPromo.LoyaltyPromoStateManager loyaltyPromoManager;
        private readonly MiraLor.Utils.Analytics.IGA4Analytics ga4Analytics;
        private readonly MiraLor.BrivoVia.Upgrade.StandaloneTrial.IStandaloneTrialStarter standaloneTrialStarter;
        private readonly MiraLor.Controls.Dialogs.OneOffUpsell.AutoTrialEndedDialogAdmission autoTrialEndedDialogAdmission;
        /// <summary>
        /// Set after the auto-trial-ended dialog is shown in ExcecuteActions.
        /// ShowUpgradeOfferDialog then returns false, so the user does not get a second upgrade
        /// prompt.
        /// </summary>
        private bool isAutoTrialEndedDialogDisplayed;
        /// <summary>
        /// Also passed to the base class; here it stops the what's-new dialog on a module's first
        /// launch.
        /// </summary>
        private bool isFirstModuleLaunch;
        private readonly MiraLor.Controls.Dialogs.Winback.IWinbackAdmission winbackAdmission;
        private readonly MiraLor.Controls.Dialogs.TipOfTheDay.TipOfTheDayDialogSettings tipOfTheDayDialogSettings;

        /// <summary>
        /// The same mtmConfigsProvider fills four separate base parameters, so one tag-manager
        /// provider serves several configuration roles. The analytics, standalone trial starter,
        /// auto-trial admission, loyalty promo manager, winback admission and tip-of-the-day
        /// settings are kept only in this class.
        /// </summary>
        public DraraTorPostLoadActionsDirector(
            MiraLor.AppMode.ApplicationMode appMode,
            MiraLor.Partners.PartnerName partner,
            System.Windows.Threading.Dispatcher dispatcher,
            MiraLor.PostLoadActions.IAction whatIsNew,
            MiraLor.PostLoadActions.IAction promotions,
            MiraLor.PostLoadActions.IAction tipOfTheDay,
            MiraLor.PostLoadActions.IAction autoLogin,
            MiraLor.PostLoadActions.IAction autoActivation,
            MiraLor.PostLoadActions.IAction trackThemeAppliedOnStartup,
            MiraLor.Controls.Dialogs.GoPremium.Features.IGeneralPremiumFeatures premiumFeatures,
            MiraLor.Banderols.UI.WpfBanderolsViewModel banderolsViewModel,
            MiraLor.PostLoadActions.BanderolsPresenter banderolsPresenter,
            MiraLor.TagManager.Providers.DraraTorTagManagerConfigProvider mtmConfigsProvider,
            MiraLor.TagManager.Providers.ViewMode.IViewModeConfigurationProvider viewModeConfigurationProvider,
            MiraLor.Utils.Analytics.IGA4Analytics ga4Analytics,
            MiraLor.Controls.Dialogs.Trial.TrialAvailability.ITrialAvailability trialAvailability,
            MiraLor.BrivoVia.Upgrade.IUpgrader upgrader,
            MiraLor.Controls.Dialogs.PersonalPromo.IPersonalPromoAdmission personalPromoAdmission,
            MiraLor.DialogServices.IDialogsService dialogService,
            OfficeSuite.Settings.ISharedSettingsRepository sharedSettingsRepository,
            MiraLor.Controls.Dialogs.EmailConsent.IEmailConsentDialogProvider emailConsentDialogProvider,
            QuareFen.BrivoVia.IBrivoViaService brivoViaService,
            MiraLor.Controls.Dialogs.Trial.TrialDurationGetter trialDurationGetter,
            MiraLor.Controls.Dialogs.MsiToMsixMigration.MsiCleanupDialogPermissionChecker msiCleanupDialogPermissionChecker,
            MiraLor.Controls.Dialogs.GalleTraPromo.LoyaltyPromoStateManager promoPromoManager,
            MiraLor.BrivoVia.Upgrade.StandaloneTrial.IStandaloneTrialStarter standaloneTrialStarter,
            MiraLor.Controls.Dialogs.OneOffUpsell.AutoTrialEndedDialogAdmission autoTrialEndedDialogAdmission,
            MiraLor.ApplicationLifetime.IApplicationLifetime applicationLifetime,
            bool isFirstModuleLaunch,
            QuareFen.Core.Contracts.Interfaces.ILogger logger,
            MiraLor.Controls.Dialogs.Winback.IWinbackAdmission winbackAdmission,
            MiraLor.Controls.Dialogs.GoPremium.FunctionalitySupport.IFunctionalitySupport functionalitySupport,
            QuareFen.Core.Contracts.Interfaces.IDateTimeProvider dateTimeProvider,
            MiraLor.Controls.Dialogs.TipOfTheDay.TipOfTheDayDialogSettings tipOfTheDayDialogSettings)
            : base(
                appMode,
                partner,
                dispatcher,
                whatIsNew,
                promotions,
                tipOfTheDay,
                autoLogin,
                autoActivation,
                trackThemeAppliedOnStartup,
                premiumFeatures,
                banderolsViewModel,
                banderolsPresenter,
                mtmConfigsProvider,
                viewModeConfigurationProvider,
                trialAvailability,
                upgrader,
                personalPromoAdmission,
                dialogService,
                mtmConfigsProvider,
                mtmConfigsProvider,
                sharedSettingsRepository,
                emailConsentDialogProvider,
                brivoViaService,
                trialDurationGetter,
                mtmConfigsProvider,
                msiCleanupDialogPermissionChecker,
                applicationLifetime,
                logger,
                isFirstModuleLaunch,
                functionalitySupport,
                dateTimeProvider)
        {
            this.banderolsViewModel = banderolsViewModel;
            this.mtmConfigsProvider = mtmConfigsProvider;
            this.ga4Analytics = ga4Analytics;
            this.standaloneTrialStarter = standaloneTrialStarter;
            this.autoTrialEndedDialogAdmission = autoTrialEndedDialogAdmission;
            // The constructor parameter named promoPromoManager is the object stored as
            // loyaltyPromoManager.
            this.loyaltyPromoManager = promoPromoManager;
            this.isFirstModuleLaunch = isFirstModuleLaunch;
            this.winbackAdmission = winbackAdmission;
            this.tipOfTheDayDialogSettings = tipOfTheDayDialogSettings;
        }

        /// <summary>
        /// Uses the WPF version of the subscription-expired dialog.
        /// </summary>
        protected override void ShowExpiredDialog() => dialogService.ShowWpfSubscriptionExpiredDialog();

        /// <summary>
        /// Whenever one-off upsell is enabled, the premium-expired dialog is not allowed.
        /// </summary>
        protected override bool IsPremiumExpiredDialogAllowed => !IsOneOffUpsellEnabled;

        /// <summary>
        /// Reads the tag-manager configuration again on every access instead of caching it, so each
        /// check in this class sees whatever the provider returns at that moment.
        /// </summary>
        private bool IsOneOffUpsellEnabled => mtmConfigsProvider.GetOneOffUpsellConfiguration().IsEnabled;

        /// <summary>
        /// Returns true only if a dialog was actually shown. It goes to the trial comparison table
        /// when a trial is available and one-off upsell is off; otherwise it goes to the go-premium
        /// path.
        /// </summary>
        protected override async Task<bool> ShowUpgradeOfferDialog(bool isOtherDialogDisplayed)
        {
            // Another dialog at startup, or the auto-trial-ended dialog from ExcecuteActions,
            // blocks the offer.
            if(isOtherDialogDisplayed || isAutoTrialEndedDialogDisplayed)
            {
                return false;
            }
            if (trialAvailability.IsTrialAvailable && !IsOneOffUpsellEnabled)
            {
                var trialConfiguration = trialConfigurationProvider.GetTrialConfig();
                return await ShowTrialDialog(trialConfiguration);
            }
            return await ShowGoPremiumIfNeeded();
        }

        /// <summary>
        /// Adds a winback banner once the latest expiring subscription has fewer than 14 days left.
        /// It also opens the extend-license dialog when the severity for that day count is High.
        /// For example, 20 days adds nothing, while 5 days adds the banner. Whether the dialog also
        /// opens depends on how SeverityIdentifier classifies 5.
        /// </summary>
        protected override void ShowExtendLicenseMonetizationIfNeeded()
        {
            if (winbackAdmission.IsWinbackEnabled && _applicationMode.TryGetLatestExpiringSubscription(out var expiringSubscription))
            {
                // A value of 14 or more skips everything; the check is a strict less-than.
                int daysBeforeExpiry = GetExpirationLicenseDays(expiringSubscription.ExpirationTime);
                if (daysBeforeExpiry < 14)
                {
                    var extendLicenseBanderolViewModel = new ExtendLicenseBanderolViewModel(
                        upgrader,
                        daysBeforeExpiry,
                        ga4Analytics,
                        expiringSubscription.ExpirationTime,
                        trialAvailability.IsTrialAvailable,
                        dateTimeProvider);
                    banderolsViewModel.AddBanderol(extendLicenseBanderolViewModel);

                    // The banner has already been added when the severity is checked, so lower
                    // severities get the banner alone.
                    var winBackSeverity = new SeverityIdentifier().Identify(daysBeforeExpiry);
                    if (winBackSeverity == WinBackSeverity.High)
                    {
                        var dialogParameters = new ExtendLicenseDialogParameters(
                            daysBeforeExpiry,
                            winBackSeverity,
                            new GA4UserFlowData("winback dialog", TriggeredBySource.auto),
                            trialAvailability.IsTrialAvailable);

                        dialogService.ShowExtendLicenseDialog(dialogParameters);
                    }
                }
            }
        }

        /// <summary>
        /// Waits until the document's tab is shown, then takes a cross-process mutex. It rechecks
        /// admission and shows either the one-off upsell offers or the comparison table. The
        /// display is recorded only after showing succeeds. Every early exit and every exception
        /// returns false.
        /// </summary>
        private async Task<bool> ShowGoPremiumIfNeeded()
        {
            // The wait can be long. A document closed during it never gets an offer.
            var scenarioTrace = await this.LookUntilShownAsync("The upgrade offer");
            if (!scenarioTrace.IsShown)
            {
                Log.WriteRelease(nameof(DraraTorPostLoadActionsDirector), "No upgrade offer: the document closed while it waited for its tab to be shown");
                return false;
            }

            // A fixed name shared by every process that uses it, so only one process at a time
            // passes the CreatedNew check.
            string mutexName = "65C82A46-BECA-4441-8F9A-FF239CC1B599 : OfficeSuite GoPremium";

            using CrossProcessSynchronizationMutex crossProcessSynchronizationMutex = new(mutexName);
            if (!crossProcessSynchronizationMutex.CreatedNew)
            {
                Log.WriteRelease(nameof(DraraTorPostLoadActionsDirector), "No upgrade offer: another process is showing one");
                return false;
            }

            GoPremiumAdmission admission = new(mtmConfigsProvider.GetGoPremiumConfig(), SharedSettingsRepository);
            // Another process may have shown and recorded an offer while this one waited for its
            // tab, so admission is checked again after the mutex is held.
            if (WasGoPremiumShownWhileWaiting(admission))
            {
                Log.WriteRelease(nameof(DraraTorPostLoadActionsDirector), "No upgrade offer: one was shown while this document waited for its tab to be shown");
                return false;
            }

            if (admission.ShouldDisplay())
            {
                try
                {
                    // With one-off upsell on, the premium offers flow replaces the comparison
                    // table; both use the "App Start" source.
                    if (IsOneOffUpsellEnabled)
                    {
                        var analyticsData = new GA4UserFlowData("one off upsell", TriggeredBySource.auto);
                        await upgrader.ShowPremiumOffers(true, "App Start", analyticsData);
                    }
                    else
                    {
                        var comparisonTableDialogParameters = new ComparisonTableDialogParameters(
                            new GA4UserFlowData("Comparison table per module", TriggeredBySource.auto),
                            "App Start",
                            false);
                        dialogService.ShowComparisonTableDialog(comparisonTableDialogParameters);
                    }
                    
                    // Reached only if showing did not throw. If showing fails, the display is not
                    // recorded and admission may allow the offer again later.
                    await admission.MarkAsDisplayed();
                    return true;
                }
                catch (Exception ex)
                {
                    // The exception is logged and swallowed; the method then falls through and
                    // returns false.
                    Log.WriteError(nameof(DraraTorPostLoadActionsDirector), $"Failed to show go premium dialog with ex: {ex}");
                }
            }

            return false;
        }

        /// <summary>
        /// Shows the comparison table in trial mode. It is guarded by its own cross-process mutex
        /// and by TrialDialogPermissionChecker, which is built with fresh TrialDialogSettings. It
        /// returns true only when the dialog call completes without throwing.
        /// </summary>
        private async Task<bool> ShowTrialDialog(TrialConfiguration trialConfiguration)
        {
            string mutexName = "143A2132-AAB4-4D97-872E-F6AADC11558B : OfficeSuite Trial";
            using CrossProcessSynchronizationMutex crossProcessSynchronizationMutex = new(mutexName);

            // Unlike the go-premium path, losing the mutex here returns silently without a log
            // entry.
            if (!crossProcessSynchronizationMutex.CreatedNew)
            {
                return false;
            }

            var trialDialogPermissionChecker = new TrialDialogPermissionChecker(trialConfiguration, new TrialDialogSettings());
            if (trialDialogPermissionChecker.ShouldDisplay())
            {
                try
                {
                    // The trial length is fetched from the in-app configuration before the dialog
                    // opens. A failure here is caught below and returns false.
                    int trialDaysCount = await trialDurationGetter.GetTrialPeriodForSubscription(mtmConfigsProvider.InApps());
                    var comparisonTableDialogParameters = new ComparisonTableDialogParameters(
                        new GA4UserFlowData("Comparison table per module", TriggeredBySource.auto),
                        "App Start",
                        true,
                        trialDaysCount);
                    dialogService.ShowComparisonTableDialog(comparisonTableDialogParameters);
                    return true;
                }
                catch (Exception ex)
                {
                    Log.WriteError(nameof(DraraTorPostLoadActionsDirector), $"Failed to show trial dialog with ex: {ex}");
                    return false;
                }
            }

            return false;
        }

        /// <summary>
        /// Increments the startup counter in one atomic read-write, then runs core initialization
        /// and translation. TryShowGalleTraPromotionDialog later reads this counter modulo 5.
        /// </summary>
        protected override async Task ExecuteInitializationActions()
        {
            SharedSettingsRepository.ReadWriteAtomic((MiraLor.Settings.IApplicationUsageSettings settings) =>
            {
                settings.AppStartups++;
            });
            await ExecuteCoreInitializationActions();
            InitializeTranslation();
        }

        /// <summary>
        /// Runs the startup sequence in order. Each flag computed along the way gates later
        /// dialogs, and the order of the steps sets their priority.
        /// </summary>
        protected override async Task ExcecuteActions()
        {
            ExecuteCoreDialogActions();

            // Partners with custom monetization start their standalone trial first. A non-premium
            // user then sees the partner trial-end dialog, and a free user also triggers
            // application shutdown.
            if (partner.ShouldUseCustomMonetization() == true)
            {
                await standaloneTrialStarter.StartIfNeededAsync(CancellationToken.None);
                if(!_applicationMode.IsPremium)
                {
                    dialogService.ShowPartnerTrialEndDialog();
                    if (_applicationMode.IsFree)
                    {
                        applicationLifetime.Shutdown();
                    }
                }
                // Runs for partners whether or not the user is premium; the banner itself requires
                // a running trial.
                ShowPartnerTrialBanderolIfNeeded();
            }
            else if (IsOneOffUpsellEnabled)
            {
                var startResult = await standaloneTrialStarter.StartIfNeededAsync(CancellationToken.None);
                if (startResult == StandaloneTrialStartResult.Started)
                {
                    // The active-trial dialog needs a positive whole-day length; a trial without
                    // dates shows nothing.
                    if (TryGetStandaloneTrialDays(out int trialDaysCount))
                    {
                        dialogService.ShowAutoTrialActiveDialog(trialDaysCount);
                    }
                }
                else if (startResult != StandaloneTrialStartResult.AlreadyStartedForThisUser
                         && autoTrialEndedDialogAdmission.TryClaim(standaloneTrialStarter.IsTrialConsumed()))
                {
                    dialogService.ShowAutoTrialEndedDialog();
                    isAutoTrialEndedDialogDisplayed = true;
                }

            }
            // Called on every path; the method itself excludes partners and needs a running trial.
            ShowAutoTrialBanderolIfNeeded();

            var isMsiMigrationDialogDisplayed = ShowMsiCleanupDialogIfNeeded();

            // Any recorded display of the MSI cleanup dialog counts as a shown deprecation
            // warning, which then blocks onboarding.
            var isDeprecationWarningDisplayed = SharedSettingsRepository.Read<MiraLor.Settings.IMsiCleanupDialogSettings>().DisplayCount > 0;
            var viewModeConfig = viewModeConfigurationProvider.GetViewModeConfig();

            bool isWelcomeDialogDisplayed = false;
            // Onboarding is shown only when the MSI dialogs, a personal promo and the onboarding
            // check all leave room for it.
            if (!isDeprecationWarningDisplayed && !isMsiMigrationDialogDisplayed
                && !personalPromoAdmission.HasPersonalPromo && ShouldShowOnboarding())
            {
                isWelcomeDialogDisplayed = ShowWelcomeOnboarding();
            }
            
            var isWinbackDialogDisplayed = false;
            // Winback always adds both the banner and the dialog, and never for
            // custom-monetization partners.
            if (winbackAdmission.IsInWinback && !partner.ShouldUseCustomMonetization())
            {
                var promoBanderolViewModel = new WinbackPromoBanderolViewModel(ga4Analytics, upgrader, trialAvailability.IsTrialAvailable);
                banderolsViewModel.AddBanderol(promoBanderolViewModel);

                var userFlowData = new UserFlowDataParameters(
                    new GA4UserFlowData("winback promo dialog", TriggeredBySource.auto), 
                    string.Empty);

                dialogService.ShowWinbackPromoDialog(userFlowData);
                isWinbackDialogDisplayed = true;
            }

            var galleTraPromoDialogDisplayed = false;
            // A winback dialog suppresses the loyalty promo for this startup.
            if (!isWinbackDialogDisplayed && loyaltyPromoManager.IsPromoAvailable() && loyaltyPromoManager.ShouldShowDialog())
            {
                dialogService.ShowGalleTraPromoDialog();
                galleTraPromoDialogDisplayed = true;
            }

            // These flags let the tip-of-the-day logic decide whether it may appear alongside
            // other dialogs.
            var parallelDialogsDisplayed = new[]
            {
                isWelcomeDialogDisplayed, isWinbackDialogDisplayed, isMsiMigrationDialogDisplayed, galleTraPromoDialogDisplayed
            };
            bool isTipOfTheDayDisplayed = await TryShowTipOfTheDay(parallelDialogsDisplayed);

            // Always false with one-off upsell on. Otherwise it is true only if the promotion
            // dialog was shown, which needs every earlier flag to be false. The non-short-circuit
            // | behaves like || here because every operand is a plain local.
            var parallelDialogDisplayed = !IsOneOffUpsellEnabled
                                          && TryShowGalleTraPromotionDialog(isTipOfTheDayDisplayed
                                                                           | isWelcomeDialogDisplayed
                                                                           | isWinbackDialogDisplayed
                                                                           | isMsiMigrationDialogDisplayed
                                                                           | galleTraPromoDialogDisplayed);

            bool isAnyAccountModeDialogDisplayed = false;
            // An MSI migration dialog suppresses all account-mode dialogs.
            if (!isMsiMigrationDialogDisplayed)
            {
                isAnyAccountModeDialogDisplayed = await ShowAccountModeRelatedDialogs(
                    isWelcomeDialogDisplayed,
                    isTipOfTheDayDisplayed,
                    isWinbackDialogDisplayed,
                    parallelDialogDisplayed,
                    viewModeConfig,
                    ga4Analytics);
            }

            var isWhatIsNewDialogDisplayed = false;
            // What's new is skipped on a module's first launch and after MSI migration, onboarding
            // or winback dialogs.
            if (!isMsiMigrationDialogDisplayed && !isWelcomeDialogDisplayed && !isFirstModuleLaunch && !isWinbackDialogDisplayed)
            {
                isWhatIsNewDialogDisplayed = await ExecuteWhatIsNew();
            }

            // Collects every dialog flag so the login prompt at startup knows whether anything
            // else is already on screen.
            var isAnyDialogDisplayed = isWelcomeDialogDisplayed
                || isTipOfTheDayDisplayed
                || isAnyAccountModeDialogDisplayed
                || isWhatIsNewDialogDisplayed
                || isMsiMigrationDialogDisplayed
                || isWinbackDialogDisplayed
                || parallelDialogDisplayed
                || galleTraPromoDialogDisplayed;

            TryDisplayLoginAtStartup(isAnyDialogDisplayed);

            // General promotions do not run when one-off upsell is enabled.
            if (!IsOneOffUpsellEnabled)
            {
                await ExecutePromotions();
            }

            await emailConsentDialogProvider.ExecuteEmailConsent();

            SendDefaultExtensionAnalytics(ga4Analytics);
        }

        /// <summary>
        /// Shows the promotion dialog only when several conditions all hold. No other dialog is up,
        /// the product is installed, and the startup count is a multiple of 5. The dialog has not
        /// appeared today in UTC and has appeared fewer than 5 times. The user is in free mode, and
        /// no tip exists after the current tip number. For example, startups 10 passes the count
        /// check and 12 fails it. This method only reads the display settings and does not update
        /// them.
        /// </summary>
        private bool TryShowGalleTraPromotionDialog(bool isAnyDialogDisplayed)
        {
            var checker = new InstallationChecker(new QuarefenRegistries());
            var galleTraPromotionSettings = SharedSettingsRepository.Read<IGalleTraPromotionDialogSettings>();
            var applicationUsageSettings = SharedSettingsRepository.Read<IApplicationUsageSettings>();

            if (!isAnyDialogDisplayed && checker.IsGalleTraInstalled() 
                && applicationUsageSettings.AppStartups % 5 == 0)
            {
                if (galleTraPromotionSettings.LastDisplayed.Date != DateTime.UtcNow.Date
                    && galleTraPromotionSettings.DisplayCount < 5
                    && _applicationMode.IsFree
                    && !EldaNix.Current.TipsOfTheDay.TryGetTipOfTheDay(
                        tipOfTheDayDialogSettings.TipNumber + 1, out var tip))
                {
                    dialogService.ShowGalleTraPromotionDialog();
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// True when the running application's ID equals the Documents application ID.
        /// </summary>
        private bool IsElranexDocs()
        {
            return EldaNix.ApplicationID == MiraLor.ApplicationID.Documents;
        }

        /// <summary>
        /// Returns the package install date without its time. If reading it throws for any reason,
        /// today's UTC date is used instead.
        /// </summary>
        private DateTime GetInstalledDate()
        {
            try
            {
                return QuareFen.Windows.MSPackage.Current.InstalledDate.Date;
            }
            catch (Exception)
            {
                return DateTime.UtcNow.Date;
            }
        }

        /// <summary>
        /// Adds the partner trial banner only while a premium standalone trial with an end date is
        /// running. That check makes the null-forgiving ValidTo access safe.
        /// </summary>
        private void ShowPartnerTrialBanderolIfNeeded()
        {
            if (TryGetRunningStandaloneTrial(out var premium))
            {
                var partnerTrialBanderolViewModel = new PartnerTrialBanderolViewModel(
                    premium.ValidTo!.Value, applicationLifetime, upgrader, mtmConfigsProvider);
                banderolsViewModel.AddBanderol(partnerTrialBanderolViewModel, true);
            }
        }

        /// <summary>
        /// The auto-trial banner is the non-partner counterpart of the partner banner, with the
        /// same running-trial requirement.
        /// </summary>
        private void ShowAutoTrialBanderolIfNeeded()
        {
            if (!partner.ShouldUseCustomMonetization()
                && TryGetRunningStandaloneTrial(out var standaloneTrial))
            {
                var autoTrialBanderolViewModel = new AutoTrialBanderolViewModel(
                    standaloneTrial.ValidTo!.Value, applicationLifetime, upgrader);
                banderolsViewModel.AddBanderol(autoTrialBanderolViewModel, true);
            }
        }

        /// <summary>
        /// Derives the trial length from its start and end values, read as milliseconds and rounded
        /// to whole days. For example, 1,209,600,000 ms is 14.0 days, which returns 14 and true.
        /// Twelve hours is 0.5 days, which Math.Round rounds to even as 0, so the method returns
        /// false. Missing dates or an end before the start also return false.
        /// </summary>
        private bool TryGetStandaloneTrialDays(out int trialDays)
        {
            trialDays = 0;
            if (_applicationMode.TryGetStandaloneTrial(out var standaloneTrial)
                && standaloneTrial.ValidFrom.HasValue
                && standaloneTrial.ValidTo.HasValue)
            {
                trialDays = (int)Math.Round(TimeSpan.FromMilliseconds(standaloneTrial.ValidTo.Value - standaloneTrial.ValidFrom.Value).TotalDays);
            }

            return trialDays > 0;
        }

        private bool TryGetRunningStandaloneTrial(out OfficeSuite.BrivoVia.Data.SubscriptionResult standaloneTrial)
        {
            // Assigned so the out parameter is definitely set. On a false result, callers must not
            // use it.
            standaloneTrial = null!;

            // Requires premium mode, an existing standalone trial and a set ValidTo, in that
            // order. Short-circuiting skips the trial lookup for non-premium users.
            return _applicationMode.IsPremium
                && _applicationMode.TryGetStandaloneTrial(out standaloneTrial)
                && standaloneTrial.ValidTo.HasValue;
        }
    }
