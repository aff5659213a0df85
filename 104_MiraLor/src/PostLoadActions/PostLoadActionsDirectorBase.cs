using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Threading;
using CommonServiceLocator;
using MiraLor.AppMode;
using MiraLor.ApplicationLifetime;
using MiraLor.Banderols.UI;
using MiraLor.Banderols.UI.SignInBanderol;
using MiraLor.Controls.Dialogs.EmailConsent;
using MiraLor.Controls.Dialogs.GoPremium;
using MiraLor.Controls.Dialogs.Trial;
using MiraLor.Controls.Dialogs.Welcome;
using MiraLor.Controls.Dialogs.WelcomeOnboarding;
using MiraLor.Controls.Dialogs.GoPremium.Features;
using MiraLor.Controls.Dialogs.GoPremium.FunctionalitySupport;
using MiraLor.Controls.Dialogs.Trial.TrialAvailability;
using MiraLor.DialogServices;
using MiraLor.TagManager.Providers.ViewMode;
using MiraLor.Utils;
using MiraLor.Utils.Analytics;
using MiraLor.ViewModels;
using OfficeSuite.Translation;
using QuareFen.Configuration.LocalStorageSettings;
using QuareFen.Logging;
using QuareFen.BrivoVia;
using QuareFen.Core.Contracts.Interfaces;
using OfficeSuite.Settings;

namespace MiraLor.PostLoadActions;

/// <summary>
/// Base of the post-load directors (the sideloaded and the store builds): holds what both share and
/// runs the initialization actions, then the actions, when supervised.
/// </summary>
public abstract class PostLoadActionsDirectorBase : IPostLoadActionDirector
{
    protected readonly ApplicationMode _applicationMode;
    protected readonly Dispatcher dispatcher;
    protected readonly IAction whatIsNew;
    protected readonly IAction promotions;
    protected readonly IGeneralPremiumFeatures premiumFeatures;
    protected readonly IDialogsService dialogService;
    protected readonly IViewModeConfigurationProvider viewModeConfigurationProvider;
    protected readonly ITrialAvailability trialAvailability;
    protected readonly IEmailConsentDialogProvider emailConsentDialogProvider;
    protected readonly ISharedSettingsRepository officeSuiteSettingsRepository;
    protected readonly IOnboardingConfigurationProvider onboardingConfigurationProvider;
    protected readonly ILogger logger;
    protected readonly IFunctionalitySupport functionalitySupport;
    protected readonly IDateTimeProvider dateTimeProvider;
    protected readonly IApplicationLifetime applicationLifetime;
    private readonly bool isFirstModuleLaunch;
    private DateTime lookStartedUtc = DateTime.MaxValue;

    protected ISharedSettingsRepository SharedSettingsRepository => officeSuiteSettingsRepository;

    protected PostLoadActionsDirectorBase(ApplicationMode appMode,
        Dispatcher dispatcher,
        IAction whatIsNew,
        IAction promotions,
        IGeneralPremiumFeatures premiumFeatures,
        IDialogsService dialogsService,
        IViewModeConfigurationProvider viewModeConfigurationProvider,
        ITrialAvailability trialAvailability,
        IEmailConsentDialogProvider emailConsentDialogProvider,
        ISharedSettingsRepository officeSuiteSettingsRepository,
        IOnboardingConfigurationProvider onboardingConfigurationProvider,
        IBrivoViaService brivoViaService,
        ILogger logger,
        bool isFirstModuleLaunch,
        IFunctionalitySupport functionalitySupport,
        IDateTimeProvider dateTimeProvider,
        IApplicationLifetime applicationLifetime)
    {
        _applicationMode = appMode;
        this.dispatcher = dispatcher;
        this.whatIsNew = whatIsNew;
        this.promotions = promotions;
        this.premiumFeatures = premiumFeatures;
        dialogService = dialogsService;
        this.viewModeConfigurationProvider = viewModeConfigurationProvider;
        this.trialAvailability = trialAvailability;
        this.emailConsentDialogProvider = emailConsentDialogProvider;
        this.officeSuiteSettingsRepository = officeSuiteSettingsRepository;
        this.onboardingConfigurationProvider = onboardingConfigurationProvider;
        this.logger = logger;
        this.functionalitySupport = functionalitySupport;
        this.dateTimeProvider = dateTimeProvider;
        this.applicationLifetime = applicationLifetime;
        this.isFirstModuleLaunch = isFirstModuleLaunch;
    }

    protected abstract void ShowExpiredDialog();

    /// <summary>
    /// Shows the edition's expired dialog; reports that a dialog was displayed.
    /// </summary>
    protected bool ShowPremiumExpiredDialog()
    {
        ShowExpiredDialog();
        return true;
    }

    /// <summary>
    /// Puts the banderol that asks the user to sign in into the program's banderols.
    /// </summary>
    protected void ShowSignInBanderol(IBanderolsViewModel banderolsViewModel, IGA4Analytics analytics)
    {
        banderolsViewModel.AddBanderol(new SignInBanderolViewModel(dialogService, analytics));
    }

    protected abstract void ShowWelcomeOnboardingDialog();

    /// <summary>
    /// The welcome onboarding goes to a user who has not had it, while the remote configuration asks for it.
    /// </summary>
    protected bool ShouldShowOnboarding()
    {
        return onboardingConfigurationProvider.GetOnboardingConfig().ShowWelcomeOnboarding
            && new WelcomeOnboardingDialogPermissionChecker().ShouldDisplay();
    }

    /// <summary>
    /// Shows the edition's welcome onboarding and records it (with the welcome dialog) as displayed.
    /// </summary>
    protected bool ShowWelcomeOnboarding()
    {
        ShowWelcomeOnboardingDialog();
        new WelcomeOnboardingDialogPermissionChecker().MarkAsDisplayed();
        return true;
    }

    /// <summary>
    /// The suite's welcome dialog, shown once to a user who had neither it nor the onboarding; the suite's
    /// programs have no welcome dialog besides the onboarding, so nothing shows unless a program's director
    /// overrides this.
    /// </summary>
    protected virtual bool ShowWelcomeDialog()
    {
        return false;
    }

    /// <summary>
    /// Whether what's new was shown.
    /// </summary>
    protected async Task<bool> ExecuteWhatIsNew()
    {
        return whatIsNew != null && await whatIsNew.ExcecuteAsync(CancellationToken.None);
    }

    /// <summary>
    /// The promotions action is left out (null) when the user does not subscribe for promotions.
    /// </summary>
    protected async Task ExecutePromotions()
    {
        if (promotions != null)
        {
            await promotions.ExcecuteAsync(CancellationToken.None);
        }
    }

    /// <summary>
    /// Waits until the program's main window is active, i.e. its document is shown to the user; the wait ends
    /// unshown when the program shuts down first. The time the wait started is kept for
    /// WasGoPremiumShownWhileWaiting.
    /// </summary>
    protected async Task<ScenarioTrace> LookUntilShownAsync(string scenario)
    {
        lookStartedUtc = DateTime.UtcNow;
        if (!applicationLifetime.IsActive && !dispatcher.HasShutdownStarted)
        {
            var shown = new TaskCompletionSource<bool>();
            EventHandler activated = (sender, args) => shown.TrySetResult(true);
            EventHandler shutdownStarted = (sender, args) => shown.TrySetResult(false);
            applicationLifetime.Activated += activated;
            dispatcher.ShutdownStarted += shutdownStarted;
            try
            {
                // Activated may have come between the check above and the subscription.
                if (applicationLifetime.IsActive)
                {
                    shown.TrySetResult(true);
                }

                await shown.Task;
            }
            finally
            {
                applicationLifetime.Activated -= activated;
                dispatcher.ShutdownStarted -= shutdownStarted;
            }
        }

        bool isShown = !dispatcher.HasShutdownStarted;
        Log.WriteRelease(GetType().Name, $"{scenario}: shown={isShown}");
        return new ScenarioTrace(scenario, isShown);
    }

    /// <summary>
    /// True when the upgrade offer was recorded as displayed (by another window or process) since the last
    /// LookUntilShownAsync began.
    /// </summary>
    protected bool WasGoPremiumShownWhileWaiting(GoPremiumAdmission admission)
    {
        return admission.LastTimeDisplayed >= lookStartedUtc;
    }

    /// <summary>
    /// Whole days left until the subscription's expiration time (milliseconds since the epoch); the fraction
    /// is cut off, so 13.9 days gives 13.
    /// </summary>
    protected int GetExpirationLicenseDays(long expirationTime)
    {
        return (int)new DateTimeCalculator(dateTimeProvider).TotalDaysUntil(expirationTime);
    }

    /// <summary>
    /// Loads the languages of the registered translation services in the background.
    /// </summary>
    protected void InitializeTranslation()
    {
        foreach (var translationLanguagesService in ServiceLocator.Current.GetAllInstances<ITranslationLanguagesService>())
        {
            translationLanguagesService.LoadSupportedLanguagesIfNeededAsync(CancellationToken.None).Forget(logger);
        }
    }

    /// <summary>
    /// Reports, for each extension that the program opens, the default program's executable (this program's
    /// when it is the default, else none), and whether this is the module's first launch.
    /// </summary>
    protected void SendDefaultExtensionAnalytics(IGA4Analytics analytics)
    {
        string[] extensions = (System.Windows.Application.Current?.MainWindow?.DataContext as OfficeWindowViewModel)?.FileAppOpenExtensions();
        if (extensions == null || extensions.Length == 0)
        {
            return;
        }

        var fileAssociationChecker = ServiceLocator.Current.GetInstance<IFileAssociationChecker>();
        string thisExeFileName = Path.GetFileName(Process.GetCurrentProcess().MainModule.FileName);
        var extensionNameDefaultExeMap = extensions.Select(extension => extension.TrimStart('*')).Distinct(StringComparer.OrdinalIgnoreCase).ToDictionary(
            extension => extension,
            extension => fileAssociationChecker.IsDefaultProgram(extension) ? thisExeFileName : string.Empty);
        analytics.TrackDefaultAppExtension(extensionNameDefaultExeMap, isFirstModuleLaunch);
    }

    protected abstract Task ExecuteInitializationActions();

    protected abstract Task ExcecuteActions();

    public async Task Supervise()
    {
        await ExecuteInitializationActions();
        await ExcecuteActions();
    }
}
