using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Threading;
using CommonServiceLocator;
using MiraLor.AppMode;
using MiraLor.ApplicationLifetime;
using MiraLor.Banderols.UI;
using MiraLor.BrivoVia.Features;
using MiraLor.BrivoVia.Upgrade;
using MiraLor.Controls.Dialogs.EmailConsent;
using MiraLor.Controls.Dialogs.GoPremium;
using MiraLor.Controls.Dialogs.GoPremium.Features;
using MiraLor.Controls.Dialogs.GoPremium.FunctionalitySupport;
using MiraLor.Controls.Dialogs.GoPremium.GoPremiumConfigProvider;
using MiraLor.Controls.Dialogs.MsiToMsixMigration;
using MiraLor.Controls.Dialogs.PersonalPromo;
using MiraLor.Controls.Dialogs.Trial;
using MiraLor.Controls.Dialogs.Trial.TrialAvailability;
using MiraLor.Controls.Dialogs.Trial.TrialConfigProvider;
using MiraLor.Controls.Dialogs.Welcome;
using MiraLor.DialogServices;
using MiraLor.DialogServices.Parameters;
using MiraLor.DialogServices.Results;
using MiraLor.EULA;
using MiraLor.Partners;
using MiraLor.PostLoadActions;
using MiraLor.TagManager.Providers.InApps;
using MiraLor.TagManager.Providers.StartupLogin;
using MiraLor.TagManager.Providers.ViewMode;
using MiraLor.TagManager.Providers.WinBack;
using MiraLor.Utils;
using MiraLor.Utils.Analytics;
using MiraLor.WebServices;
using OfficeSuite.BrivoVia.Data;
using OfficeSuite.Settings;
using OfficeSuite.TagManager.Trial;
using QuareFen.BrivoVia;
using QuareFen.Core.Contracts.Interfaces;
using QuareFen.Logging;

namespace MiraLor;

/// <summary>
/// Base of a desktop edition's own post-load director (the PDF editor's): the sideloading steps in the edition's
/// order, with the steps that show the edition's dialogs, promotions and banderols left to it. The services that
/// the sideloading base takes besides the edition's own come from the program's container.
/// </summary>
public abstract class PostLoadActionsDirector : SideloadingPostLoadActionsDirector
{
    private readonly IAction partnerActivation;
    private readonly IGoPremiumConfigurationProvider goPremiumConfigurationProvider;
    private readonly IGA4Analytics ga4Analytics;
    private readonly IEulaAdmission eulaAdmission;
    private readonly bool isFirstModuleLaunch;

    protected PostLoadActionsDirector(ApplicationMode appMode, PartnerName partner, Dispatcher dispatcher,
        IAction whatIsNew, IAction promotions, IAction partnerActivation, IAction tipOfTheDay, IAction autoLogin,
        IAction autoActivation, IGeneralPremiumFeatures premiumFeatures, WpfBanderolsViewModel banderolsViewModel,
        BanderolsPresenter banderolsPresenter, IGoPremiumConfigurationProvider goPremiumConfigurationProvider,
        ITrialConfigurationProvider trialConfigurationProvider, IViewModeConfigurationProvider viewModeConfigurationProvider,
        IGA4Analytics ga4Analytics, ITrialAvailability trialAvailability, IUpgrader upgrader,
        IPersonalPromoAdmission personalPromoAdmission, IFirstStartUpDateProvider firstStartUpDateProvider,
        IDialogsService dialogService, IProductFeatures productFeatures, IWinBackConfigurationProvider winBackConfigurationProvider,
        ICheckoutService checkoutService, IStartupLoginConfigurationProvider startupLoginConfigurationProvider,
        IFeaturedInApp featuredInApp, IInApps inAppsProvider, ISharedSettingsRepository officeSuiteSettingsRepository,
        IEmailConsentDialogProvider emailConsentDialogProvider, IEulaAdmission eulaAdmission, IBrivoViaService brivoViaService,
        TrialDurationGetter trialDurationGetter, bool isFirstModuleLaunch)
        : base(appMode, partner, dispatcher, whatIsNew, promotions, tipOfTheDay, autoLogin, autoActivation,
            ServiceLocator.Current.GetInstance<TrackThemeAppliedOnStartupAction>(), premiumFeatures, banderolsViewModel,
            banderolsPresenter, trialConfigurationProvider, viewModeConfigurationProvider, trialAvailability, upgrader,
            personalPromoAdmission, dialogService, startupLoginConfigurationProvider, inAppsProvider, officeSuiteSettingsRepository,
            emailConsentDialogProvider, brivoViaService, trialDurationGetter,
            ServiceLocator.Current.GetInstance<IOnboardingConfigurationProvider>(),
            ServiceLocator.Current.GetInstance<MsiCleanupDialogPermissionChecker>(),
            ServiceLocator.Current.GetInstance<IApplicationLifetime>(),
            ServiceLocator.Current.GetInstance<ILogger>(),
            isFirstModuleLaunch,
            ServiceLocator.Current.GetInstance<IFunctionalitySupport>(),
            ServiceLocator.Current.GetInstance<IDateTimeProvider>())
    {
        this.partnerActivation = partnerActivation;
        this.goPremiumConfigurationProvider = goPremiumConfigurationProvider;
        this.ga4Analytics = ga4Analytics;
        this.eulaAdmission = eulaAdmission;
        this.isFirstModuleLaunch = isFirstModuleLaunch;
    }

    protected abstract void ShowMandatoryLoginAfterPurchaseDialogIfApplicable();

    /// <summary>
    /// Receives whether another dialog was already shown and the trial-without-card configuration; returns whether
    /// it displayed something.
    /// </summary>
    protected abstract Task<bool> ShowUpgradeOfferDialog(bool isOtherDialogDisplayed, TrialWithoutCardConfiguration trialNoCardConfig);

    protected abstract void ShowExtendLicenseBanderolIfNeeded(ExpiringSubscription[] expiringSubscriptions);

    /// <summary>
    /// Returns whether a promo dialog was shown.
    /// </summary>
    protected abstract bool ShowPdfExtraPromoDialogIfNeeded();

    protected abstract void InitializeUpgradableSubscriptionIdIfNeeded();

    protected override void ShowExtendLicenseMonetizationIfNeeded()
    {
        ShowExtendLicenseBanderolIfNeeded(_applicationMode.Purchase?.ExpiringSubscriptions?.ToArray() ?? new ExpiringSubscription[0]);
    }

    /// <summary>
    /// The edition's offer, as often as the go-premium configuration admits it; recorded once it was shown.
    /// </summary>
    protected override async Task<bool> ShowUpgradeOfferDialog(bool isOtherDialogDisplayed)
    {
        GoPremiumAdmission admission = new(goPremiumConfigurationProvider.GetGoPremiumConfig(), SharedSettingsRepository);
        if (!admission.ShouldDisplay())
        {
            return false;
        }

        bool isDialogDisplayed = await ShowUpgradeOfferDialog(isOtherDialogDisplayed, trialConfigurationProvider.GetTrialConfig().TrialWithoutCardConfig);
        if (isDialogDisplayed)
        {
            await admission.MarkAsDisplayed();
        }

        return isDialogDisplayed;
    }

    /// <summary>
    /// The edition's welcome dialog, once for the suite (the onboarding counts as it).
    /// </summary>
    protected override bool ShowWelcomeDialog()
    {
        var welcomeDialogPermissionChecker = new WelcomeDialogPermissionChecker(SharedSettingsRepository);
        if (!welcomeDialogPermissionChecker.ShouldDisplay())
        {
            return false;
        }

        dialogService.ShowWelcomeDialog();
        welcomeDialogPermissionChecker.MarkAsDisplayed();
        return true;
    }

    protected override async Task ExecuteInitializationActions()
    {
        await ExecuteCoreInitializationActions();
        InitializeUpgradableSubscriptionIdIfNeeded();
        InitializeTranslation();
    }

    protected override async Task ExcecuteActions()
    {
        ShowEula();
        await partnerActivation.ExcecuteAsync(CancellationToken.None);
        ShowMandatoryLoginAfterPurchaseDialogIfApplicable();

        bool isWelcomeDialogDisplayed = ShouldShowOnboarding() ? ShowWelcomeOnboarding() : ShowWelcomeDialog();
        bool isPromoDialogDisplayed = ShowPdfExtraPromoDialogIfNeeded();
        bool isTipOfTheDayDisplayed = await TryShowTipOfTheDay(isWelcomeDialogDisplayed, isPromoDialogDisplayed);

        // The promo dialog is the edition's win-back offer, which holds back the expired dialog and the upgrade offer.
        bool isAnyAccountModeDialogDisplayed = await ShowAccountModeRelatedDialogs(isWelcomeDialogDisplayed,
            isTipOfTheDayDisplayed, isPromoDialogDisplayed, false, viewModeConfigurationProvider.GetViewModeConfig(), ga4Analytics);

        bool isWhatIsNewDialogDisplayed = !isWelcomeDialogDisplayed && !isFirstModuleLaunch && await ExecuteWhatIsNew();

        TryDisplayLoginAtStartup(isWelcomeDialogDisplayed || isPromoDialogDisplayed || isTipOfTheDayDisplayed
            || isAnyAccountModeDialogDisplayed || isWhatIsNewDialogDisplayed);

        await ExecutePromotions();
        await emailConsentDialogProvider.ExecuteEmailConsent();
        SendDefaultExtensionAnalytics(ga4Analytics);
    }

    /// <summary>
    /// The licence terms until the user accepts them: declining them shuts the program down.
    /// </summary>
    private void ShowEula()
    {
        if (!eulaAdmission.ShouldDisplay())
        {
            return;
        }

        try
        {
            dialogService.ShowEulaDialog(new EulaDialogParameters(eulaAdmission.AcceptedEulaVersion.HasValue), res =>
            {
                if (res is EulaDialogResult result && result.IsEulaAccepted)
                {
                    eulaAdmission.UpdateAcceptedEulaVersion();
                }
                else
                {
                    applicationLifetime.Shutdown();
                }
            });
        }
        catch (Exception ex)
        {
            Log.WriteError("EulaDialog", $"Showing Eula failed: {ex}");
        }
    }
}
