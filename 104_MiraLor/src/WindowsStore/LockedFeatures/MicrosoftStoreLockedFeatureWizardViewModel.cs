/*
 * Drives the Microsoft Store locked-feature wizard. The constructor stores its collaborators and
 * opens the LockedFeaturePrompt step, and the base WizardViewModel asks CreateStepViewModel for
 * each step by string id. The recognised ids cover the prompt, plan selection, purchase success,
 * association failure and trial started steps. IsContinued reads back the prompt step's state, so
 * callers can ask whether the user chose to go on.
 */
using System;
using QuareFen.Telemetry;
using MiraLor.Controls.Dialogs;
using MiraLor.Controls.Dialogs.Trial.TrialAvailability;
using MiraLor.LockedFeatures;
using MiraLor.BrivoVia.Upgrade;
using MiraLor.Utils.Analytics;
using MiraLor.WindowsStore.GoPremiumUWP.GoPremiumUWPPrompt;
using MiraLor.WindowsStore.GoPremiumUWP.MultiplePlans;
using QuareFen.BrivoVia;
using MiraLor.TagManager.Providers.ViewMode;
using OfficeSuite.TagManager.StoreInApp;
using MiraLor.WindowsStore.GoPremiumUWP.UwpPurchase;
using MiraLor.WindowsStore.LockedFeatures.LockedFeaturePrompt;
using MiraLor.DialogServices;
using MiraLor.Logging;
using MiraLor.WindowsStore.GoPremiumUWP.UwpTrial;
using MiraLor.Controls.Dialogs.Login.AssociateSubscription;
using MiraLor.Help;
using MiraLor.AppMode;

namespace MiraLor.WindowsStore.LockedFeatures;

public class MicrosoftStoreLockedFeatureWizardViewModel : WizardViewModel, IContinuable
{
    private readonly LockedFeatureViewModel lockedFeature;
    private readonly ITelemetry telemetry;
    private readonly string featuredInApp;
    private readonly IMicrosoftStore store;
    private readonly UwpUpgrader upgrader;
    private readonly ITrialAvailability trialAvailability;
    private readonly IGA4Analytics ga4Analytics;
    private readonly IBrivoViaService brivoViaService;
    private readonly IViewModeConfigurationProvider viewModeConfigurationProvider;
    private readonly IDialogsService dialogsService;
    private readonly MicrosoftStoreMultiInAppsConfiguration multiInAppsConfig;
    private readonly TriggeredBySource triggeredBySource;
    private readonly HelpCenter helpCenter;
    private readonly IApplicationMode applicationMode;

    public MicrosoftStoreLockedFeatureWizardViewModel(LockedFeatureViewModel lockedFeature,
        MicrosoftStoreMultiInAppsConfiguration multiInAppsConfig, ITelemetry telemetry,
        string featuredInApp, IMicrosoftStore store, UwpUpgrader upgrader, ITrialAvailability trialAvailability,
        IGA4Analytics ga4Analytics, IBrivoViaService brivoViaService,
        IViewModeConfigurationProvider viewModeConfigurationProvider, IDialogsService dialogsService,
        TriggeredBySource triggeredBy, HelpCenter helpCenter, IApplicationMode applicationMode)
    {
        this.lockedFeature = lockedFeature;
        this.telemetry = telemetry;
        this.featuredInApp = featuredInApp;
        this.store = store;
        this.upgrader = upgrader;
        this.trialAvailability = trialAvailability;
        this.ga4Analytics = ga4Analytics;
        this.brivoViaService = brivoViaService;
        this.viewModeConfigurationProvider = viewModeConfigurationProvider;
        this.dialogsService = dialogsService;
        this.multiInAppsConfig = multiInAppsConfig;
        triggeredBySource = triggeredBy;
        this.helpCenter = helpCenter;
        this.applicationMode = applicationMode;

        // The wizard starts at the prompt step. The id must match a case in CreateStepViewModel,
        // which throws for unknown ids.
        InitializeFirstStep("LockedFeaturePrompt");
    }

    /// <summary>
    /// The cast relies on the step registered under LockedFeaturePrompt being a
    /// LockedFeaturePromptViewModel, which holds because CreateStepViewModel builds exactly that
    /// type for this id.
    /// </summary>
    public bool IsContinued => ((LockedFeaturePromptViewModel)GetStep("LockedFeaturePrompt")).IsContinued;

    /// <summary>
    /// Completes at once; no upgrade work is awaited through this member.
    /// </summary>
    public Task UpgradeFlow => Task.CompletedTask;

    /// <summary>
    /// Maps a step id to a new view model. Every step gets this wizard as its first argument and
    /// null as its second.
    /// </summary>
    protected override IWizardStep CreateStepViewModel(string stepId)
    {
        IWizardStep viewModel;

        switch (stepId)
        {
            case "LockedFeaturePrompt":
                // HasMultiplePlans and IsTrialAvailable are read when the step is created, so the
                // prompt sees their values at that moment and not later changes.
                viewModel = new LockedFeaturePromptViewModel(
                    this, null, lockedFeature, ga4Analytics, upgrader, multiInAppsConfig.HasMultiplePlans(), featuredInApp,
                    trialAvailability.IsTrialAvailable, triggeredBySource, brivoViaService);
                break;
            case "MultiplePlans":
                viewModel = new MicrosoftStoreMultiplePlansViewModel(this, null, multiInAppsConfig.InApps,
                    store, brivoViaService, telemetry, dialogsService, ga4Analytics, upgrader,
                    trialAvailability.IsTrialAvailable, viewModeConfigurationProvider, applicationMode);
                break;
            case "UwpPurchaseSucceeded":
                viewModel = new MicrosoftStorePurchaseSucceededViewModel(this, null);
                break;
            // Both failure ids share one view model type, and each instance gets its own new
            // Logger.
            case "AssociateSubscriptionFailed":
            case "PurchaseAssociatedToAnotherUser":
                viewModel = new AssociateSubscriptionFailedViewModel(this, null, new Logger(), helpCenter);
                break;
            case "TrialStarted":
                viewModel = new MicrosoftStoreTrialStartedViewModel(this, null);
                break;
            default:
                // Any id outside the cases above, including a misspelled one, throws rather than
                // returning null.
                throw new ArgumentException("Not supported Step");
        }

        return viewModel;
    }
}
