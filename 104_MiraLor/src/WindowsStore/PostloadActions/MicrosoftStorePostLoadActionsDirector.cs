/*
 * Runs the start-up sequence of dialogs and banners for the Microsoft Store build once a document
 * has loaded. ExecuteInitializationActions starts theme tracking and the GDPR send without waiting
 * for them. ExcecuteActions then runs its steps in a fixed order: EULA, welcome or onboarding, tip
 * of the day, account-mode dialogs and banderols, what's new, promotions, the TelreZo download
 * prompt, email consent and extension analytics. The result of each earlier step decides whether
 * later ones run. Store product and trial data come from IMicrosoftStore using the inApp
 * identifier.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Threading;
using QuareFen.Configuration.LocalStorageSettings;
using QuareFen.Core;
using QuareFen.Core.Contracts.Interfaces;
using QuareFen.Logging;
using QuareFen.BrivoVia;
using MiraLor.TagManager.Providers.ViewMode;
using OfficeSuite.TagManager.ViewMode;
using QuareFen.UetAnalytics;
using QuareFen.Windows.Registries;
using QuareFen.Wpf.Windows;
using MiraLor.AppMode;
using MiraLor.Banderols.UI.LicenceLimitBanderol;
using MiraLor.Banderols.UI.ViewModeBanderol;
using MiraLor.Controls.Dialogs;
using MiraLor.Controls.Dialogs.EmailConsent;
using MiraLor.Controls.FileMenuWindow.Common;
using MiraLor.Controls.Dialogs.GoPremium;
using MiraLor.Controls.Dialogs.GoPremium.FunctionalitySupport;
using MiraLor.Controls.Dialogs.GoPremium.Features;
using MiraLor.Controls.Dialogs.GoPremium.GoPremiumConfigProvider;
using MiraLor.Controls.Dialogs.Trial.TrialAvailability;
using MiraLor.Utils.Analytics;
using MiraLor.Account;
using MiraLor.DialogServices;
using MiraLor.DialogServices.Parameters;
using MiraLor.DialogServices.Results;
using MiraLor.EULA;
using MiraLor.Installations;
using MiraLor.BrivoVia.Upgrade;
using MiraLor.PostLoadActions;
using MiraLor.Utils;
using OfficeSuite.Settings;
using MiraLor.WindowsStore.Banderols;
using MiraLor.WindowsStore.Banderols.UwpTrialBanderol;
using MiraLor.WindowsStore.GoPremiumUWP;
using Windows.Services.Store;
using MiraLor.ApplicationLifetime;
using MiraLor.Cloud;

namespace MiraLor.WindowsStore.PostloadActions
{
    public class MicrosoftStorePostLoadActionsDirector : PostLoadActionsDirectorBase
    {
        /// <summary>
        /// Store access used to look up the sellable product and its trial terms for the banderols.
        /// </summary>
        protected readonly IMicrosoftStore store;
        protected readonly MicrosoftStoreBanderolsViewModel banderolsViewModel;
        private readonly IApplicationModeViewModel applicationModeViewModel;
        private readonly IAction tipOfTheDay;
        private readonly IAction downloadPromotions;
        private readonly IAction trackThemeAppliedOnStartup;
        private readonly IGoPremiumConfigurationProvider uwpGoPremiumConfigurationProvider;
        private readonly IUpgrader upgrader;
        private readonly IManageAccount manageAccount;
        /// <summary>
        /// Identifier passed to GetSellableProductAsync, so it selects which product's first SKU
        /// supplies the trial terms.
        /// </summary>
        private readonly string inApp;
        private readonly IBrivoViaService brivoViaService;
        private readonly bool isFirstModuleLaunch;
        private readonly IGA4Analytics analytics;
        private readonly IUetTracker uetTracker;
        private readonly IEulaAdmission eulaAdmission;
        private readonly InstallationChecker installationChecker;
        private readonly ITelreZoLocations telreZoLocations;

        /// <summary>
        /// Only downloadPromotions is null-checked here, so a null for it fails at construction.
        /// Any other null argument fails only when that dependency is first used.
        /// </summary>
        public MicrosoftStorePostLoadActionsDirector(
            ApplicationMode appMode,
            IApplicationModeViewModel applicationModeViewModel,
            Dispatcher dispatcher,
            IAction whatIsNew,
            IAction tipOfTheDay,
            IAction downloadPromotions,
            IAction promotions,
            IAction trackThemeAppliedOnStartup,
            IGeneralPremiumFeatures premiumFeatures,
            MicrosoftStoreBanderolsViewModel banderolsViewModel,
            IMicrosoftStore store,
            IGoPremiumConfigurationProvider uwpGoPremiumConfigurationProvider,
            IViewModeConfigurationProvider viewModeConfigurationProvider,
            ITrialAvailability trialAvailability,
            IUpgrader upgrader,
            IManageAccount manageAccount,
            IDialogsService dialogsService,
            string inApp,
            IEulaAdmission eulaAdmission,
            IEmailConsentDialogProvider emailConsentDialogProvider,
            ISharedSettingsRepository officeSuiteSettingsRepository,
            IBrivoViaService brivoViaService,
            bool isFirstModuleLaunch,
            IOnboardingConfigurationProvider onboardingConfigurationProvider,
            IGA4Analytics analytics,
            ILogger logger,
            IFunctionalitySupport functionalitySupport,
            IDateTimeProvider dateTimeProvider,
            IUetTracker uetTracker,
            IApplicationLifetime applicationLifetime,
            ITelreZoLocations telreZoLocations) 
            : base(
                  appMode, 
                  dispatcher,
                  whatIsNew, 
                  promotions, 
                  premiumFeatures, 
                  dialogsService, 
                  viewModeConfigurationProvider, 
                  trialAvailability, 
                  emailConsentDialogProvider, 
                  officeSuiteSettingsRepository,
                  onboardingConfigurationProvider,
                  brivoViaService,
                  logger,
                  isFirstModuleLaunch,
                  functionalitySupport,
                  dateTimeProvider,
                  applicationLifetime)
        {
            this.eulaAdmission = eulaAdmission;
            this.store = store;
            this.applicationModeViewModel = applicationModeViewModel;
            this.tipOfTheDay = tipOfTheDay;
            this.downloadPromotions = downloadPromotions ?? throw new ArgumentNullException(nameof(downloadPromotions));
            this.trackThemeAppliedOnStartup = trackThemeAppliedOnStartup;
            this.banderolsViewModel = banderolsViewModel;
            this.uwpGoPremiumConfigurationProvider = uwpGoPremiumConfigurationProvider;
            this.upgrader = upgrader;
            this.manageAccount = manageAccount;
            this.inApp = inApp;
            this.brivoViaService = brivoViaService;
            this.isFirstModuleLaunch = isFirstModuleLaunch;
            this.analytics = analytics;
            this.uetTracker = uetTracker;
            this.telreZoLocations = telreZoLocations;

            // The installation checker is built here from a new QuareFen registry reader rather
            // than injected. It is used only by TelreZoIsNotInstalledButHasBeenConfigured.
            installationChecker = new InstallationChecker(new QuarefenRegistries());
        }

        protected override void ShowExpiredDialog()
        {
            dialogService.ShowUwpSubscriptionExpiredDialog();
        }

        protected override void ShowWelcomeOnboardingDialog()
        {
            dialogService.ShowUwpWelcomeOnboardingDialog();
        }

        /// <summary>
        /// Adds the trial upgrade banderol only when the store returns a product; a null product
        /// leaves the banderols unchanged. First() takes the first SKU and throws if the product
        /// lists none. The SKU's trial period, unit and HasTrial flag are passed through
        /// unconverted.
        /// </summary>
        protected virtual async Task ShowUpgradeOfferBanderolIfNeeded()
        {
            StoreProduct sellableProduct = await store.GetSellableProductAsync(inApp);

            if (sellableProduct != null)
            {
                StoreSku product = sellableProduct.Skus.First();

                MicrosoftStoreTrialBanderolViewModel microsoftStoreTrialViewModel =
                    new MicrosoftStoreTrialBanderolViewModel(
                        product.GetTrialPeriod(),
                        product.GetTrialPeriodUnit(),
                        product.HasTrial(),
                        dialogService,
                        applicationModeViewModel);
                banderolsViewModel.AddBanderol(microsoftStoreTrialViewModel);
            }
        }

        /// <summary>
        /// Both tasks are started and handed to Forget with the logger instead of being awaited, so
        /// this method returns a completed task at once. Neither task delays the dialogs in
        /// ExcecuteActions.
        /// </summary>
        protected override Task ExecuteInitializationActions()
        {
            trackThemeAppliedOnStartup.ExcecuteAsync(CancellationToken.None).Forget(logger);
            MiraLor.EULA.GDPRCompliance.TrySendGDPRCompliance(brivoViaService).Forget(logger);
            return Task.CompletedTask;
        }

        protected override async Task ExcecuteActions()
        {
            // Shown first, and the method does not wait for the user's answer. Any later steps run
            // regardless, while the callback may shut the application down.
            ShowEula();
            IViewModeConfiguration viewModeConfig = viewModeConfigurationProvider.GetViewModeConfig();
            bool isWelcomeDialogDisplayed = false;

            if (ShouldShowOnboarding())
            {
                isWelcomeDialogDisplayed = ShowWelcomeOnboarding();
            }
            else
            {
                isWelcomeDialogDisplayed = ShowWelcomeDialog();
            }

            bool isTipOfTheDayDisplayed = false;

            // Tip of the day runs only when no welcome or onboarding dialog was shown and the
            // document is not in view mode. Its result later stops the Go Premium offer from
            // stacking on top of it.
            if (!isWelcomeDialogDisplayed && !_applicationMode.ViewMode.IsViewMode)
            {
                isTipOfTheDayDisplayed = await tipOfTheDay.ExcecuteAsync(CancellationToken.None);
            }

            await ShowAccountModeRelatedDialogs(isWelcomeDialogDisplayed, isTipOfTheDayDisplayed, viewModeConfig, analytics);

            // What's new is skipped on the first module launch and whenever a welcome dialog was
            // shown, so a new user sees at most one introduction.
            if (!isWelcomeDialogDisplayed && !isFirstModuleLaunch)
            {
                await ExecuteWhatIsNew();
            }

            // Awaited before ExecutePromotions, so the download step completes before the
            // promotions step starts.
            await downloadPromotions.ExcecuteAsync(CancellationToken.None);

            await ExecutePromotions();

            if (TelreZoIsNotInstalledButHasBeenConfigured())
            {
                dialogService.ShowDownloadTelreZoDialog();
                // Runs right after the download dialog. Once the data directory is gone the
                // condition can still be true next time, because it depends on the recorded sync
                // path and the installation state, not on the directory.
                CleanUpOldTelreZoData();
            }
            
            await emailConsentDialogProvider.ExecuteEmailConsent();

            // Runs last, after every dialog above has been awaited.
            SendDefaultExtensionAnalytics(analytics);
        }

        private void ShowEula()
        {
            if (!eulaAdmission.ShouldDisplay())
            {
                return;
            }

            // True when any EULA version was accepted before, so the dialog can tell a first
            // acceptance from a renewed one.
            EulaDialogParameters parameters = new EulaDialogParameters(eulaAdmission.AcceptedEulaVersion.HasValue);

            try
            {
                dialogService.ShowEulaDialog(parameters, res =>
                {
                    // Anything other than an accepting EulaDialogResult, including a null or other
                    // result type, shuts the application down. Acceptance records the version and
                    // only then initializes UET tracking.
                    if (res is EulaDialogResult result && result.IsEulaAccepted)
                    {
                        eulaAdmission.UpdateAcceptedEulaVersion();
                        uetTracker.Initialize();
                    }
                    else
                    {
                        applicationLifetime.Shutdown();
                    }
                });
            }
            catch (Exception ex)
            {
                // A failure to show the dialog is logged and start-up continues without asking for
                // acceptance.
                Log.WriteError("EulaDialog", $"Showing Eula failed: {ex}");
            }
        }

        private void CleanUpOldTelreZoData()
        {
            try
            {
                if (Directory.Exists(PathConstants.OfficeSuiteSynchronizerDataDirectory))
                {
                    // Deletes recursively. Any failure, such as a file in use, is logged and
                    // swallowed so the start-up sequence carries on.
                    Directory.Delete(PathConstants.OfficeSuiteSynchronizerDataDirectory, true);
                }
            }
            catch (Exception e)
            {
                Log.WriteError(nameof(MicrosoftStorePostLoadActionsDirector), $"Failed to delete: {e}");
            }
        }

        /// <summary>
        /// Returns true only when TelreZo is not installed and a non-blank sync path is recorded.
        /// For example, not installed with SyncPath "D:\\Sync" gives true, while a null info or a
        /// whitespace path gives false. Both lookups run even when TelreZo is installed.
        /// </summary>
        private bool TelreZoIsNotInstalledButHasBeenConfigured()
        {
            bool isTelreZoInstalled = installationChecker.IsTelreZoInstalled();
            TelreZoInfo telreZoInfo = telreZoLocations.GetOfficeSuiteTelreZoInfo();

            if (!isTelreZoInstalled)
            {
                if (!string.IsNullOrWhiteSpace(telreZoInfo?.SyncPath))
                {
                    return true;
                }
            }

            return false;
        }

        private async Task ShowAccountModeRelatedDialogs(
            bool isWelcomeDialogDisplayed,
            bool isTipOfTheDayDisplayed,
            OfficeSuite.TagManager.ViewMode.IViewModeConfiguration viewModeConfig,
            IGA4Analytics analytics)
        {
            // The first chain picks at most one dialog. An expired premium flag in shared settings
            // wins over the device limit, and the Go Premium offer is considered only for free
            // users who saw neither a welcome dialog nor a tip.
            if (SharedSettingsRepository.Read<IApplicationModeSettingsDefinition>().IsPremiumExpired)
            {
                ShowPremiumExpiredDialog();
            }
            else if (_applicationMode.IsRestrictedByDeviceLimit)
            {
                // The device-limit dialog is shown before its banderol is added, and the banderol
                // is added whatever the user does in the dialog.
                new RestrictedByDeviceLimitDialog().ShowDialog();
                LicenceLimitBanderolViewModel llbvm = new LicenceLimitBanderolViewModel(manageAccount, brivoViaService);
                banderolsViewModel.AddBanderol(llbvm);
            }
            else if (_applicationMode.IsFree && !isWelcomeDialogDisplayed && !isTipOfTheDayDisplayed)
            {
                await ShowGoPremiumIfNeeded();
            }

            // Independent of the chain above: every free user gets at most one banderol here. In
            // view mode with SignInToEdit, a user who is already logged in gets no banderol at
            // all.
            if (_applicationMode.IsFree)
            {
                if (_applicationMode.ViewMode.IsViewMode)
                {
                    if (viewModeConfig.SignInToEdit && !brivoViaService.User.IsLogged)
                    {
                        ShowSignInBanderol(banderolsViewModel, analytics);
                    }
                    else if (!viewModeConfig.SignInToEdit)
                    {
                        await ShowViewModeBanderol();
                    }
                }
                else
                {
                    await ShowUpgradeOfferBanderolIfNeeded();
                }
            }
        }

        /// <summary>
        /// With a trial available, a banderol is added only if the store returns a product whose
        /// first SKU has a trial. Without a trial, the plain view-mode banderol is always added.
        /// </summary>
        private async Task ShowViewModeBanderol()
        {
            bool isTrialAvailable = trialAvailability.IsTrialAvailable;

            if (isTrialAvailable)
            {
                StoreProduct sellableProduct = await store.GetSellableProductAsync(inApp);

                if (sellableProduct != null)
                {
                    StoreSku product = sellableProduct.Skus.First();

                    if (product.HasTrial())
                    {
                        // For example, a 2-week trial gives 14 days, and a 1-month trial gives 30
                        // days.
                        uint days = GetTrialPeriodInDays(product.GetTrialPeriod(), product.GetTrialPeriodUnit());
                        ViewModeBanderolViewModel viewModeBanderol = new ViewModeBanderolViewModel(isTrialAvailable, upgrader, (int)days);
                        banderolsViewModel.AddBanderol(viewModeBanderol);
                    }
                }
            }
            else
            {
                ViewModeBanderolViewModel viewModeBanderol = new ViewModeBanderolViewModel(upgrader);
                banderolsViewModel.AddBanderol(viewModeBanderol);
            }
        }

        /// <summary>
        /// Converts using 7 days per week and 30 per month. Any other unit, including days, throws
        /// ArgumentException, which ShowViewModeBanderol does not catch.
        /// </summary>
        private uint GetTrialPeriodInDays(uint trialPeriod, StoreDurationUnit durationUnit)
        {
            if (durationUnit == StoreDurationUnit.Week)
            {
                return trialPeriod * 7;
            }
            else if (durationUnit == StoreDurationUnit.Month)
            {
                return trialPeriod * 30;
            }
            else
            {
                throw new ArgumentException("Invalid duration unit");
            }
        }

        private async Task ShowGoPremiumIfNeeded()
        {
            // Waits until the document's tab is shown. If the document closes first, no offer is
            // made.
            if (!(await LookUntilShownAsync("The upgrade offer")).IsShown)
            {
                Log.WriteRelease(nameof(MicrosoftStorePostLoadActionsDirector),
                    "No upgrade offer: the document closed while it waited for its tab to be shown");
                return;
            }

            // The named mutex is shared across processes. When another process already created it,
            // CreatedNew is false and this process shows nothing. Disposing it at the end of the
            // using block releases it for other processes.
            using (CrossProcessSynchronizationMutex goPremiumCrossProcessSynchronizer =
                   new CrossProcessSynchronizationMutex("D86481DF-45B4-487F-A1D8-15D13FFA5229 : OfficeSuite GoPremium"))
            {
                if (!goPremiumCrossProcessSynchronizer.CreatedNew)
                {
                    Log.WriteRelease(nameof(MicrosoftStorePostLoadActionsDirector),
                        "No upgrade offer: another process is showing one");
                    return;
                }

                // Built only after the wait and the mutex check, so it reads the shared settings
                // as they are now, including any record written by another process while this one
                // waited.
                GoPremiumAdmission goPremiumAdmission = new GoPremiumAdmission(
                    uwpGoPremiumConfigurationProvider.GetGoPremiumConfig(),
                    SharedSettingsRepository);
                
                //check if after waiting there was a window with Go Premium opened
                if (WasGoPremiumShownWhileWaiting(goPremiumAdmission))
                {
                    Log.WriteRelease(nameof(MicrosoftStorePostLoadActionsDirector),
                        "No upgrade offer: one was shown while this document waited for its tab to be shown");
                    return;
                }

                if (goPremiumAdmission.ShouldDisplay())
                {
                    MicrosoftStoreGoPremiumParameters microsoftStoreGoPremiumParameters
                        = new MicrosoftStoreGoPremiumParameters(
                            "App Start",
                            new GA4UserFlowData("Comparison table", TriggeredBySource.auto));
                    dialogService.ShowUwpGoPremiumDialog(microsoftStoreGoPremiumParameters);
                    // Awaited after the dialog call so the display is recorded in shared settings.
                    // The admission check in other processes then sees it.
                    await goPremiumAdmission.MarkAsDisplayed();
                }
            }
        }
    }
}
