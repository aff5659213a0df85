using System.Threading.Tasks;
using System.Windows.Threading;
using MiraLor.AppMode;
using MiraLor.ApplicationLifetime;
using MiraLor.Banderols.UI;
using MiraLor.Banderols.UI.SignInBanderol;
using MiraLor.Controls.Dialogs.EmailConsent;
using MiraLor.Controls.Dialogs.GoPremium.Features;
using MiraLor.Controls.Dialogs.GoPremium.FunctionalitySupport;
using MiraLor.Controls.Dialogs.Trial.TrialAvailability;
using MiraLor.DialogServices;
using MiraLor.TagManager.Providers.ViewMode;
using MiraLor.Utils.Analytics;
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

    protected abstract Task ExecuteInitializationActions();

    protected abstract Task ExcecuteActions();

    public async Task Supervise()
    {
        await ExecuteInitializationActions();
        await ExcecuteActions();
    }
}
