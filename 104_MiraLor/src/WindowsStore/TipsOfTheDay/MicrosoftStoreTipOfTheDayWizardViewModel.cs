/*
 * Wizard host for the Store tip-of-the-day dialog, which creates each step's view model on demand
 * from a step id. The constructor stores the services and reads the multi-in-app configuration
 * once. OnDialogOpened must then receive MicrosoftStoreTipOfTheDayDlgParameters, which supply the
 * product, tip and trial flag before the TipOfTheDay step starts. Every step gets this wizard as
 * its transition target, so the ids that steps pass to GoToState must match the cases in
 * CreateStepViewModel.
 */
namespace MiraLor.WindowsStore.TipsOfTheDay;

using System;
using QuareFen.Core.Contracts.Interfaces;
using QuareFen.Framework.Wpf.DialogService;
using QuareFen.BrivoVia;
using QuareFen.Telemetry;
using MiraLor.AppMode;
using MiraLor.Controls.Dialogs;
using MiraLor.Controls.Dialogs.Login.AssociateSubscription;
using MiraLor.Controls.Dialogs.TipOfTheDay;
using MiraLor.Controls.Dialogs.Trial;
using MiraLor.DialogServices;
using MiraLor.Help;
using MiraLor.TagManager.Providers.InApps;
using MiraLor.TagManager.Providers.ViewMode;
using MiraLor.Utils.Analytics;
using MiraLor.WindowsStore.GoPremiumUWP;
using MiraLor.WindowsStore.GoPremiumUWP.GoPremiumUWPPrompt;
using MiraLor.WindowsStore.GoPremiumUWP.MultiplePlans;
using MiraLor.WindowsStore.GoPremiumUWP.UwpPurchase;
using MiraLor.WindowsStore.GoPremiumUWP.UwpTrial;
using OfficeSuite.TagManager.StoreInApp;
using Windows.Services.Store;

public class MicrosoftStoreTipOfTheDayWizardViewModel : WizardViewModel
{
    private readonly IBrivoViaService brivoViaService;
    private readonly ITelemetry telemetry;
    private readonly MicrosoftStoreMultiInAppsConfiguration multiInAppsConfig;
    private readonly IMicrosoftStore store;
    private readonly UwpUpgrader upgrader;
    private readonly IGA4Analytics ga4Analytics;
    private readonly ILogger logger;
    private readonly IViewModeConfigurationProvider? viewModeConfigurationProvider;
    private readonly IDialogsService dialogsService;
    private readonly HelpCenter helpCenter;
    private readonly IApplicationMode applicationMode;
    /// <summary>
    /// Set only in OnDialogOpened and read when steps are created, so steps must not be built
    /// before the parameters arrive.
    /// </summary>
    private StoreProduct storeProduct;
    private TipOfTheDayViewModel tipOfTheDay;
    private bool isTrialAvailable;

    public MicrosoftStoreTipOfTheDayWizardViewModel(
        IBrivoViaService brivoViaService,
        ITelemetry telemetry,
        IMicrosoftStoreMultiInAppsConfigProvider multiInAppsConfigProvider,
        IMicrosoftStore store,
        UwpUpgrader upgrader,
        IGA4Analytics ga4Analytics,
        ILogger logger,
        IViewModeConfigurationProvider viewModeConfigurationProvider,
        IDialogsService dialogsService,
        HelpCenter helpCenter,
        IApplicationMode applicationMode)
    {
        this.brivoViaService = brivoViaService;
        this.telemetry = telemetry;
        this.multiInAppsConfig = multiInAppsConfigProvider.GetUwpMultiInAppsConfig();
        this.store = store;
        this.upgrader = upgrader;
        this.ga4Analytics = ga4Analytics;
        this.logger = logger;
        this.viewModeConfigurationProvider = viewModeConfigurationProvider;
        this.dialogsService = dialogsService;
        this.helpCenter = helpCenter;
        this.applicationMode = applicationMode;
    }

    public override void OnDialogOpened(IDialogParameters parameters)
    {
        // Other parameter types are ignored, and then no first step is initialized.
        if (parameters is MicrosoftStoreTipOfTheDayDlgParameters microsoftStoreTipOfTheDayDlgParameters)
        {
            this.storeProduct = microsoftStoreTipOfTheDayDlgParameters.StoreProduct;
            this.tipOfTheDay = microsoftStoreTipOfTheDayDlgParameters.TipOfTheDay;
            this.isTrialAvailable = microsoftStoreTipOfTheDayDlgParameters.IsTrialAvailable;
            this.InitializeFirstStep("TipOfTheDay");
        }
    }

    protected override IWizardStep CreateStepViewModel(string stepId)
    {
        // Every step gets null as its default back step. The tip step receives the product's offer
        // token as its in-app id, the product's trial unit and period, and whether the
        // configuration has multiple plans. The two association-failure ids share one view model,
        // and an unknown id throws ArgumentException.
        return stepId switch
        {
            "TipOfTheDay" => new MicrosoftStoreTipOfTheDayViewModel(
                this,
                null!,
                this.tipOfTheDay,
                this.isTrialAvailable,
                this.upgrader,
                this.storeProduct.InAppOfferToken,
                this.storeProduct.GetTrialPeriodUnit(),
                this.storeProduct.GetTrialPeriod(),
                this.brivoViaService,
                this.ga4Analytics,
                this.multiInAppsConfig.HasMultiplePlans()),
            "MultiplePlans" => new MicrosoftStoreMultiplePlansViewModel(this, null!, this.multiInAppsConfig.InApps, this.store, this.brivoViaService, this.telemetry, this.dialogsService, this.ga4Analytics, this.upgrader, this.isTrialAvailable, this.viewModeConfigurationProvider, this.applicationMode),
            "UwpPurchaseSucceeded" => new MicrosoftStorePurchaseSucceededViewModel(this, null!),
            "AssociateSubscriptionFailed" or "PurchaseAssociatedToAnotherUser" => new AssociateSubscriptionFailedViewModel(this, null!, this.logger, this.helpCenter),
            "TrialStarted" => new MicrosoftStoreTrialStartedViewModel(this, null!),
            _ => throw new ArgumentException("Not supported Step"),
        };
    }
}
