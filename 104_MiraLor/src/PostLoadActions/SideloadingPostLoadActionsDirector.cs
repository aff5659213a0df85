/*
 * Coordinates startup work in a fixed order: background initialization, partner-mandated dialogs,
 * optional dialogs and the banderols shown to free users. Derived directors drive the sequence by
 * calling these protected helpers. Most helpers return whether they showed a dialog, and callers
 * pass those booleans to later helpers so that the tip of the day, startup login and upgrade
 * offers yield to dialogs already on screen. The MVM and EvdeRel partner paths can shut the
 * application down when login or subscription is not completed. State is shared through the
 * application mode, the user's login status and the settings repository held by the base class.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Threading;
using MiraLor.AppMode;
using MiraLor.ApplicationLifetime;
using MiraLor.Banderols.UI;
using MiraLor.Banderols.UI.TrialBanderol;
using MiraLor.Banderols.UI.ViewModeBanderol;
using MiraLor.Controls.Dialogs;
using MiraLor.Controls.Dialogs.EmailConsent;
using MiraLor.Controls.Dialogs.GoPremium.Features;
using MiraLor.Controls.Dialogs.GoPremium.FunctionalitySupport;
using MiraLor.Controls.Dialogs.Login;
using MiraLor.Controls.Dialogs.MsiToMsixMigration;
using MiraLor.Controls.Dialogs.PersonalPromo;
using MiraLor.Controls.Dialogs.Trial;
using MiraLor.Controls.Dialogs.Trial.TrialAvailability;
using MiraLor.Controls.Dialogs.Trial.TrialConfigProvider;
using MiraLor.DialogServices;
using MiraLor.DialogServices.Parameters;
using MiraLor.EULA;
using MiraLor.BrivoVia.Upgrade;
using MiraLor.Partners;
using MiraLor.TagManager.Providers.InApps;
using MiraLor.TagManager.Providers.StartupLogin;
using MiraLor.TagManager.Providers.ViewMode;
using MiraLor.Utils.Analytics;
using QuareFen.Account.Startup;
using QuareFen.Core.Contracts.Interfaces;
using QuareFen.Logging;
using QuareFen.BrivoVia;
using QuareFen.Wpf.Windows;
using OfficeSuite.Settings;
using OfficeSuite.TagManager.ViewMode;
using ILogger = QuareFen.Core.Contracts.Interfaces.ILogger;

namespace MiraLor.PostLoadActions;

/// <summary>
/// Derived types supply the extend-license and upgrade-offer steps; all other sequencing lives here
/// and in the base class.
/// </summary>
public abstract class SideloadingPostLoadActionsDirector : PostLoadActionsDirectorBase
{
    /// <summary>
    /// Selects the partner-specific paths: mandatory login for MVM, mandatory subscription for
    /// EvdeRel, and the activation-key dialog for partners that require a key.
    /// </summary>
    protected readonly PartnerName partner;
    /// <summary>
    /// May be null; TryShowTipOfTheDay checks for that before running it.
    /// </summary>
    private readonly IAction tipOfTheDay;
    private readonly IAction autoLogin;
    private readonly IAction autoActivation;
    private readonly IAction trackThemeAppliedOnStartup;
    private readonly BanderolsPresenter banderolsPresenter;
    protected readonly ITrialConfigurationProvider trialConfigurationProvider;
    private readonly IStartupLoginConfigurationProvider startupLoginConfigurationProvider;
    private readonly IInApps inAppsProvider;
    private readonly WpfBanderolsViewModel banderolsViewModel;
    protected readonly IUpgrader upgrader;
    protected readonly IPersonalPromoAdmission personalPromoAdmission;
    protected readonly IBrivoViaService brivoViaService;
    protected readonly TrialDurationGetter trialDurationGetter;
    private readonly MsiCleanupDialogPermissionChecker msiCleanupDialogPermissionChecker;

    protected abstract void ShowExtendLicenseMonetizationIfNeeded();

    /// <summary>
    /// Receives whether an earlier dialog in ShowAccountModeRelatedDialogs was already shown, and
    /// returns whether it displayed its own.
    /// </summary>
    protected abstract Task<bool> ShowUpgradeOfferDialog(bool isOtherDialogDisplayed);

    protected SideloadingPostLoadActionsDirector(ApplicationMode appMode,
        PartnerName partner,
        Dispatcher dispatcher,
        IAction whatIsNew,
        IAction promotions,
        IAction tipOfTheDay,
        IAction autoLogin,
        IAction autoActivation,
        IAction trackThemeAppliedOnStartup,
        IGeneralPremiumFeatures premiumFeatures,
        WpfBanderolsViewModel banderolsViewModel,
        BanderolsPresenter banderolsPresenter,
        ITrialConfigurationProvider trialConfigurationProvider,
        IViewModeConfigurationProvider viewModeConfigurationProvider,
        ITrialAvailability trialAvailability,
        IUpgrader upgrader,
        IPersonalPromoAdmission personalPromoAdmission,
        IDialogsService dialogsService,
        IStartupLoginConfigurationProvider startupLoginConfigurationProvider,
        IInApps inAppsProvider,
        ISharedSettingsRepository officeSuiteSettingsRepository,
        IEmailConsentDialogProvider emailConsentDialogProvider,
        IBrivoViaService brivoViaService,
        TrialDurationGetter trialDurationGetter,
        IOnboardingConfigurationProvider onboardingConfigurationProvider,
        MsiCleanupDialogPermissionChecker msiCleanupDialogPermissionChecker,
        IApplicationLifetime applicationLifetime,
        ILogger logger,
        bool isFirstModuleLaunch,
        IFunctionalitySupport functionalitySupport,
        IDateTimeProvider dateTimeProvider) :
        base(appMode, dispatcher, whatIsNew, promotions, premiumFeatures, dialogsService, viewModeConfigurationProvider, trialAvailability, emailConsentDialogProvider, officeSuiteSettingsRepository, onboardingConfigurationProvider, brivoViaService, logger, isFirstModuleLaunch, functionalitySupport, dateTimeProvider, applicationLifetime)
    {
        this.partner = partner;
        this.tipOfTheDay = tipOfTheDay;
        this.autoLogin = autoLogin;
        this.autoActivation = autoActivation;
        this.trackThemeAppliedOnStartup = trackThemeAppliedOnStartup;
        this.banderolsViewModel = banderolsViewModel;
        this.banderolsPresenter = banderolsPresenter;
        this.trialConfigurationProvider = trialConfigurationProvider;
        this.upgrader = upgrader;
        this.personalPromoAdmission = personalPromoAdmission;
        this.startupLoginConfigurationProvider = startupLoginConfigurationProvider;
        this.inAppsProvider = inAppsProvider;
        this.brivoViaService = brivoViaService;
        this.trialDurationGetter = trialDurationGetter;
        this.msiCleanupDialogPermissionChecker = msiCleanupDialogPermissionChecker;
    }

    protected async Task ExecuteCoreInitializationActions()
    {
        // Not awaited: theme tracking runs alongside the rest of initialization, and the logger is
        // handed to Forget.
        trackThemeAppliedOnStartup.ExcecuteAsync(CancellationToken.None).Forget(logger);

        // Login is awaited before activation starts, so activation runs after the login attempt
        // has finished.
        await autoLogin.ExcecuteAsync(CancellationToken.None);
        await autoActivation.ExcecuteAsync(CancellationToken.None);

        GDPRCompliance.TrySendGDPRCompliance(brivoViaService);

        await StoreOfficeFirstStartWithTrialIncluded();
    }

    protected void ExecuteCoreDialogActions()
    {
        // For MVM, login is mandatory. If the user is still logged out when the login dialog's
        // callback runs, the application shuts down. The early return skips the activation-key
        // check.
        if (partner == PartnerName.MVM && !brivoViaService.User.IsLogged)
        {
            var loginDialogParameters = new LoginDialogParameters(
                "MVM login",
                "CreateAccount",
                QuareFen.Localization.Resources.SharedStrings.SignInButtonText,
                QuareFen.Localization.Resources.SharedStrings.MandatoryLoginDescriptionMVM);

            dialogService.ShowLoginDialog(loginDialogParameters, () =>
            {
                if (!brivoViaService.User.IsLogged)
                {
                    applicationLifetime.Shutdown();
                    return;
                }
            });
            return;
        }

        // The activation-key dialog appears only while the application is in free mode, so a
        // partner user who already holds premium does not see it.
        if (partner.IsActivationKeyRequired() && _applicationMode.IsFree)
        {
            dialogService.ShowPartnerActivateWithKeyDialog();
            return;
        }
    }

    protected override void ShowWelcomeOnboardingDialog()
    {
        dialogService.ShowWpfWelcomeOnboardingDialog();
    }

    private async Task StoreOfficeFirstStartWithTrialIncluded()
    {
        var trialDialogSettings = new TrialDialogSettings();
        // A default value means the timestamp was never stored. Writing it only then keeps the
        // first start's time: if it was set on the first launch, later launches leave it
        // unchanged.
        if (trialDialogSettings.FirstStartWithTrialIncludedUtc == default)
        {
            await trialDialogSettings.SetFirstStartWithTrialIncludedUtc(DateTime.UtcNow);
        }
    }

    /// <summary>
    /// Any true flag suppresses the tip. For example, TryShowTipOfTheDay(false, true) returns false
    /// without running the action. A personal promo, view mode or a null action also suppresses it.
    /// Otherwise the method returns the action's own result.
    /// </summary>
    protected async Task<bool> TryShowTipOfTheDay(params bool[] otherDlgsDisplayed)
    {
        var isDialogDisplayed = false;

        if (otherDlgsDisplayed.Any(diplayed => diplayed) == false &&
            !personalPromoAdmission.HasPersonalPromo &&
            !_applicationMode.ViewMode.IsViewMode &&
            tipOfTheDay is not null)
        {
            isDialogDisplayed = await tipOfTheDay.ExcecuteAsync(CancellationToken.None);
        }

        return isDialogDisplayed;
    }

    protected bool TryDisplayLoginAtStartup(bool isAnyDialogDisplayed)
    {
        var startupLoginSettings = new StartupLoginSettings(SharedSettingsRepository);

        var startupLoginAdmission = new StartupLoginAdmission(startupLoginConfigurationProvider, startupLoginSettings.Settings);

        // The login prompt requires account support, and StartupLoginAdmission decides from the
        // settings, whether another dialog is showing, premium status and login state.
        if (functionalitySupport.SupportsAccount &&
            startupLoginAdmission.ShouldShowLoginAtStartup(
                isAnyDialogDisplayed,
                _applicationMode.IsPremium,
                brivoViaService.User.IsLogged))
        {
            var loginDialogParameters =
                new LoginDialogParameters("Startup",
                    QuareFen.Localization.Resources.SharedStrings.StartupLoginDialogTitle,
                    QuareFen.Localization.Resources.SharedStrings.StartupLoginDialogSubtitle);

            dialogService.ShowLoginDialog(loginDialogParameters);

            // Records the display in the startup-login settings, whose Settings object is what
            // StartupLoginAdmission reads.
            startupLoginSettings.MarkAsDisplayed();

            return true;
        }

        return false;
    }

    /// <summary>
    /// Runs the account-dependent dialogs and then the free-mode banderols. It returns true if any
    /// dialog in this method was shown.
    /// </summary>
    protected async Task<bool> ShowAccountModeRelatedDialogs(bool isWelcomeDialogDisplayed, bool isTipOfTheDayDisplayed,
        bool isWinbackDialogDisplayed, bool isGalleTraPromotionDialogDisplayed,
        IViewModeConfiguration viewModeConfig, IGA4Analytics analytics)
    {
        // Runs before the exclusive branches, and for premium users only.
        if (_applicationMode.IsPremium)
        {
            ShowExtendLicenseMonetizationIfNeeded();
        }

        bool wasDlgDisplayed = false;

        // Read here for IsPremiumExpired, which comes from stored settings rather than from the
        // current application mode.
        var applicationModeSettings = SharedSettingsRepository.Read<IApplicationModeSettingsDefinition>();

        // These branches are exclusive: mandatory EvdeRel subscription first, then expired
        // premium, then the device-limit dialog.
        if (IsNotPremiumEvdeRelPartner())
        {
            wasDlgDisplayed = ShowMandatorySubscriptionDialog();
        }
        else if (applicationModeSettings.IsPremiumExpired && !isWinbackDialogDisplayed && IsPremiumExpiredDialogAllowed)
        {
            wasDlgDisplayed = ShowPremiumExpiredDialog();
        }
        else if (_applicationMode.IsRestrictedByDeviceLimit && !_applicationMode.IsPreviousOneOff)
        {
            // The licence-limit banderol is added once the dialog call returns.
            var dlg = new RestrictedByDeviceLimitDialog();
            dlg.ShowDialog();
            wasDlgDisplayed = true;
            banderolsPresenter.ShowLicenceLimitBanderol();
        }

        // Runs whatever the branches above did, and its result is ORed into wasDlgDisplayed.
        bool isPersonalPromoDlgDisplayed = await ShowPersonalPromoDialogIfNeeded();
        wasDlgDisplayed |= isPersonalPromoDlgDisplayed;

        // The offer is shown only when the user is not premium and none of the listed dialogs
        // appeared. A dialog from the exclusive branches does not block it. For example, a free
        // user who saw the device-limit dialog still reaches ShowUpgradeOfferDialog, with true
        // passed in.
        if (isPersonalPromoDlgDisplayed == false &&
            isWelcomeDialogDisplayed == false &&
            isTipOfTheDayDisplayed == false &&
            isWinbackDialogDisplayed == false &&
            isGalleTraPromotionDialogDisplayed == false &&
            _applicationMode.IsPremium == false)
        {
            wasDlgDisplayed |= await ShowUpgradeOfferDialog(wasDlgDisplayed);
        }
        else
        {
            // Records which condition blocked the upgrade offer.
            Log.WriteRelease(
                nameof(SideloadingPostLoadActionsDirector),
                $"No upgrade offer: " +
                $"personalPromo={isPersonalPromoDlgDisplayed} " +
                $"welcome={isWelcomeDialogDisplayed} " +
                $"tipOfTheDay={isTipOfTheDayDisplayed} " +
                $"winBack={isWinbackDialogDisplayed} " +
                $"promotion={isGalleTraPromotionDialogDisplayed} " +
                $"premium={_applicationMode.IsPremium}");
        }

        if (_applicationMode.IsFree)
        {
            try
            {
                bool availableTrial = trialAvailability.IsTrialAvailable;
                // When no trial is available the period is 0 and the subscription lookup is
                // skipped. That 0 still reaches the view-mode banderol, together with
                // availableTrial set to false.
                int trialPeriod = availableTrial
                    ? await trialDurationGetter.GetTrialPeriodForSubscription(inAppsProvider.InApps())
                    : 0;

                // In view mode, a logged-out user under SignInToEdit gets the sign-in banderol,
                // and SignInToEdit being false gives the view-mode banderol. A logged-in user
                // under SignInToEdit gets neither. Outside view mode, the trial banderol appears
                // only when a trial is available.
                if (_applicationMode.ViewMode.IsViewMode)
                {
                    if (viewModeConfig.SignInToEdit && !brivoViaService.User.IsLogged)
                    {
                        ShowSignInBanderol(banderolsViewModel, analytics);
                    }
                    else if (viewModeConfig.SignInToEdit is false)
                    {
                        ShowViewModeBanderol(trialPeriod, availableTrial);
                    }
                }
                else if (availableTrial)
                {
                    ShowTrialOrUpgradeBanderol(trialPeriod);
                }
            }
            catch (Exception ex)
            {
                // A failure here is logged and not rethrown, so the dialog result computed above
                // is still returned.
                Log.WriteError(nameof(DraraTorPostLoadActionsDirector),
                    $"Failed to show view mode/trial/upgrade banderol with ex: {ex}");
            }
        }

        return wasDlgDisplayed;
    }

    /// <summary>
    /// Derived directors can override this to return false, which suppresses the premium-expired
    /// dialog.
    /// </summary>
    protected virtual bool IsPremiumExpiredDialogAllowed
    {
        get { return true; }
    }

    protected bool ShowMsiCleanupDialogIfNeeded()
    {
        // Returns true only when the checker allowed the migration dialog and it was shown.
        if (msiCleanupDialogPermissionChecker.ShouldDisplay())
        {
            dialogService.ShowMsiToMsixMigrationDialog();
            return true;
        }

        return false;
    }

    /// <summary>
    /// True only for the EvdeRel partner while not premium.
    /// </summary>
    private bool IsNotPremiumEvdeRelPartner()
    {
        return partner == PartnerName.EvdeRel && !_applicationMode.IsPremium;
    }

    private bool ShowMandatorySubscriptionDialog()
    {
        var mandatorySubscriptionDialogParameters =
            new MandatorySubscriptionDialogParameters("EvdeRelMandatoryKeySubscriptionDialog");

        dialogService.ShowMandatorySubscriptionDialog(mandatorySubscriptionDialogParameters);

        // An EvdeRel user still not premium after the dialog closes shuts the app down; a purchase
        // there lets startup continue.
        if (partner == PartnerName.EvdeRel && !_applicationMode.IsPremium)
        {
            applicationLifetime.Shutdown();
        }
        // Returns true even after a shutdown has been requested.
        return true;
    }

    private async Task<bool> ShowPersonalPromoDialogIfNeeded()
    {
        try
        {
            // Shown only to free users who have a personal promo. Any exception is logged, and the
            // method returns false.
            if (personalPromoAdmission.HasPersonalPromo && _applicationMode.IsFree)
            {
                var commonDialogService = new CommonDialogService();

                var gA4Analytics = new GA4UserFlowData("no hint", TriggeredBySource.user);

                // Awaited, so true is returned only after the dialog call has completed.
                await commonDialogService.ShowWpfPersonalPromoDialog(false, "App Start", gA4Analytics);
                return true;
            }

            return false;
        }
        catch (Exception ex)
        {
            Log.WriteError(nameof(DraraTorPostLoadActionsDirector),
                $"Failed to show personal promo dialog with ex: {ex}");
        }

        return false;
    }

    private void ShowViewModeBanderol(int trialPeriod, bool isTrialAvailable)
    {
        // The banderol receives the upgrader and the trial period, so it can offer a trial or an
        // upgrade.
        var viewModeBanderolViewModel = new ViewModeBanderolViewModel(isTrialAvailable, upgrader, trialPeriod);

        banderolsViewModel.AddBanderol(viewModeBanderolViewModel);
    }

    private void ShowTrialOrUpgradeBanderol(int trialPeriod)
    {
        var trialBanderolViewModel = new TrialBanderolViewModel(trialAvailability, trialPeriod, upgrader);

        banderolsViewModel.AddBanderol(trialBanderolViewModel);
    }
}
