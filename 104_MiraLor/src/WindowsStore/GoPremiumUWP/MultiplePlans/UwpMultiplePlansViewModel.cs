/*
 * Loads the configured in-app offers as selectable plans and runs the Store purchase for the
 * chosen one as a wizard step. OnNavigatedTo starts InitializeAddOns in the background and stores
 * the flow data and click source from the transition arguments. InitializeAddOns queries the Store
 * and the BrivoVia feature API at the same time, then joins the results into Plans and picks a
 * default plan. SelectPlanCommand changes SelectedPlan. UpgradeCommand then buys that plan's offer
 * and moves to a trial or success state, or finishes the wizard. SignInCommand closes the wizard
 * and opens the login dialog.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using QuareFen.Localization.Resources;
using QuareFen.Logging;
using QuareFen.BrivoVia;
using QuareFen.Telemetry;
using MiraLor.AppMode;
using MiraLor.Controls;
using MiraLor.Controls.Dialogs;
using MiraLor.Controls.Dialogs.Login.AssociateSubscription;
using MiraLor.Controls.Dialogs.MultiplePlans;
using MiraLor.Controls.Dialogs.TransitionArguments;
using MiraLor.Controls.Dialogs.Trial;
using MiraLor.DialogServices;
using MiraLor.DialogServices.Parameters;
using MiraLor.TagManager.Providers.ViewMode;
using MiraLor.Utils;
using MiraLor.Utils.Analytics;
using MiraLor.WindowsStore.GoPremiumUWP.GoPremiumUWPPrompt;
using OfficeSuite.BrivoVia.Data;
using OfficeSuite.TagManager.StoreInApp;
using Prism.Commands;

namespace MiraLor.WindowsStore.GoPremiumUWP.MultiplePlans;

/// <summary>
/// Wizard step that loads the configured in-app offers from the Store and their feature limits from
/// the BrivoVia API, lists them as plans, and runs the purchase for the chosen one.
/// </summary>
public class UwpMultiplePlansViewModel : WizardStepViewModel
{
    /// <summary>
    /// Recorded into the user flow data and passed to every GA4 tracking call from this step.
    /// </summary>
    private const string ScreenName = "Multiple plans";

    private readonly IEnumerable<UwpInAppData> inApps;
    private readonly IMicrosoftStore store;
    private readonly ITelemetry telemetry;

    private readonly IDialogsService dialogsService;
    private readonly IGA4Analytics ga4Analytics;
    
    private readonly UwpUpgrader upgrader;
    private readonly IBrivoViaService brivoViaService;
    private readonly bool isTrialAvailable;
    /// <summary>
    /// Set once in the constructor; Upgrade reports the time elapsed since then with the
    /// premium-clicked event.
    /// </summary>
    private readonly DateTime timeOfCreationUtc;

    /// <summary>
    /// Assigned only in OnNavigatedTo when the arguments are UserFlowArguments, so both stay null
    /// otherwise.
    /// </summary>
    private string clickedBy;
    private GA4UserFlowData userFlowData;

    private UwpOfficeSuitePlanInfo selectedPlan;
    private bool areAddonsLoaded;

    public UwpMultiplePlansViewModel(IStepTransition stepTransition, string defaultNavigateBackStep,
        IEnumerable<UwpInAppData> inApps,
        IMicrosoftStore store, IBrivoViaService brivoViaService,
        ITelemetry telemetry,
        IDialogsService dialogsService, IGA4Analytics ga4Analytics, UwpUpgrader upgrader, bool isTrialAvailable,
        IViewModeConfigurationProvider viewModeConfigProvider, IApplicationMode applicationMode) : base(stepTransition,
        defaultNavigateBackStep)
    {
        this.inApps = inApps;
        this.store = store;
        this.telemetry = telemetry;
        this.dialogsService = dialogsService;
        this.ga4Analytics = ga4Analytics;
        this.upgrader = upgrader;
        this.brivoViaService = brivoViaService;
        this.isTrialAvailable = isTrialAvailable;
        timeOfCreationUtc = DateTime.UtcNow;

        Plans = [];
        
        SelectPlanCommand = new DelegateCommand<EventToCommandArgs>(SelectPlan);
        // Upgrade is enabled only when a plan is selected and no purchase is running;
        // ObservesProperty re-evaluates this whenever SelectedPlan or IsBusy changes.
        UpgradeCommand = new DelegateCommand(Upgrade, () => SelectedPlan != null && !IsBusy)
            .ObservesProperty(() => SelectedPlan)
            .ObservesProperty(() => IsBusy);
        SignInCommand = new DelegateCommand(SignIn);

        // These three flags are read once here and are not refreshed, even if the user signs in
        // later.
        IsLogged = brivoViaService.User.IsLogged;
        SignInToEdit = viewModeConfigProvider.GetViewModeConfig().SignInToEdit;
        IsViewMode = applicationMode.ViewMode.IsViewMode;
    }
    
    public override string Id => "MultiplePlans";
    public List<UwpOfficeSuitePlanInfo> Plans { get; }
    
    public ICommand SelectPlanCommand { get; private set; }
    
    public ICommand UpgradeCommand { get; private set; }
    
    public ICommand SignInCommand { get; private set; }
    
    public bool AreAddOnsLoaded
    {
        get => areAddonsLoaded;
        set => SetProperty(ref areAddonsLoaded, value);
    }

    public UwpOfficeSuitePlanInfo SelectedPlan
    {
        get => selectedPlan;
        set => SetProperty(ref selectedPlan, value);
    }
    
    public bool SignInToEdit { get; private set; }

    public bool IsLogged { get; private set; }

    public bool IsViewMode { get; private set; }

    /// <summary>
    /// Closing is blocked in one case only: view mode is on, editing requires sign-in, and the user
    /// is not logged in; for example, view mode with SignInToEdit true and IsLogged false gives
    /// false.
    /// </summary>
    public override bool IsCloseAllowed => !IsViewMode || !SignInToEdit || IsLogged;
    
    public override void OnNavigatedTo(string navigateFrom, DialogStepTransitions.ITransitionArguments transitionArguments)
    {
        // Discarded on purpose: loading runs in the background, and InitializeAddOns handles its
        // own failures by finishing the wizard.
        _ = InitializeAddOns();

        if (transitionArguments is UserFlowArguments args)
        {
            userFlowData = args.UserFlowData;
            userFlowData.TryAddScreenName(ScreenName);
            clickedBy = args.ClickedBy;
        }
    }

    private void SelectPlan(EventToCommandArgs args)
    {
        var plan = (UwpOfficeSuitePlanInfo)args.CommandParameter;
        // Skips the setter when the same plan is clicked again, so no redundant change
        // notification fires.
        if (plan != SelectedPlan) SelectedPlan = plan;
    }

    private void SignIn()
    {
        // The wizard is finished before the login dialog opens, so the two are not shown together.
        StepTransition.Finish();
        var parameters = new LoginDialogParameters(
            clickedBy,
            SharedStrings.SignInButtonText,
            SharedStrings.LoginDialogBasicEditingDescription);
        dialogsService.ShowLoginDialog(parameters);
    }

    private async void Upgrade()
    {
        // Setting IsBusy disables UpgradeCommand, so a second click cannot start a parallel
        // purchase while this one is awaited.
        IsBusy = true;
        var timeSinceCreation = timeOfCreationUtc.SinceUtcNow();
        ga4Analytics.TrackPremiumClicked(userFlowData, ScreenName, SelectedPlan.HasTrial, timeSinceCreation);

        var upgradeResult = await upgrader.Upgrade(SelectedPlan.InApp, clickedBy);
        // Only a Succeeded status continues to a result screen; any other status simply finishes
        // the wizard.
        if (upgradeResult.StorePurchaseStatus == global::Windows.Services.Store.StorePurchaseStatus.Succeeded)
        {
            // A plan with a trial is reported as "regular", and a plan without one as "upgrade".
            var offerType = SelectedPlan.HasTrial ? "regular" : "upgrade";
            var evaluatedOfferType = new GA4OfferTypeEvaluator().Evaluate(SelectedPlan.HasTrial);
            var payload = upgradeResult.PaymentData.Payment.Payload;
            ga4Analytics.TrackPurchaseSuccess(offerType, 
                string.Empty, 
                payload.PurchaseProduct, 
                SelectedPlan.InApp,
                payload.BillingPeriod,
                payload.TrialPeriod, 
                userFlowData, 
                evaluatedOfferType,
                upgradeResult.StoreProduct.IsSubscription(),
                upgradeResult.StoreProduct.IsTrial());
            // Trial plans go to TrialStarted with the Store's trial length. Other plans go to
            // UwpPurchaseSucceeded with the payment save result and the email, which is the
            // logged-in alias or an empty string.
            if (SelectedPlan.HasTrial)
            {
                var trialStartedArguments = new TrialStartedArguments(
                    upgradeResult.StoreProduct.GetTrialPeriodUnit(),
                    upgradeResult.StoreProduct.GetTrialPeriod());
                StepTransition.GoToState("TrialStarted", trialStartedArguments);
            }
            else
            {
                var user = brivoViaService.User;
                var userEmail = user.IsLogged ? user.CurrentAlias : string.Empty;
                var results = new AssociationResultArguments(upgradeResult.PaymentData.SavePaymentResult, userEmail);
                StepTransition.GoToState("UwpPurchaseSucceeded", results);
            }
        }
        else
        {
            StepTransition.Finish();
        }

        IsBusy = false;
    }

    private async Task InitializeAddOns()
    {
        const string logTag = "UwpMultiplePlansViewModel";
        // Stays false while loading; the finally block sets it back to true whether loading
        // succeeded or failed.
        AreAddOnsLoaded = false;

        // The hash set drops duplicate offer ids, so each id is requested once and
        // featureTasks.Add cannot meet the same key twice.
        var inAppOffers = inApps.Select(inAppData => inAppData.InApp).ToHashSet();
        
        // The Store request and all feature requests are started before any await, so they run at
        // the same time.
        Task<IEnumerable<global::Windows.Services.Store.StoreProduct>> storeTask = store.GetSellableProductsAsync(inAppOffers);

        var tasks = new List<Task>();
        tasks.Add(storeTask);

        var featureTasks = new Dictionary<string, Task<FeaturesResult>>();
        foreach (var inAppOffer in inAppOffers)
        {
            var featureTask = brivoViaService.Api.GetFeaturesInapp(inAppOffer);
            featureTasks.Add(inAppOffer, featureTask);
        }

        try
        {
            tasks.AddRange(featureTasks.Values);
            
            // WhenAll throws if any single request fails, so one failed feature lookup sends the
            // whole step to the catch block and shows no plans.
            await Task.WhenAll(tasks);
            
            var products = await storeTask;
            // Keyed by offer token. An offer the Store does not return as sellable has no entry
            // here and is skipped in the loop below.
            var storeProductMap = products.ToDictionary(product => product.InAppOfferToken, product => product);

            // Duplicate InApp values in inApps make ToDictionary throw, which ends in the catch
            // block and finishes the wizard.
            var inAppDataMap = inApps.ToDictionary(inAppData => inAppData.InApp, inAppData => inAppData);

            foreach (var featureTask in featureTasks)
            {
                var features = await featureTask.Value;

                if (storeProductMap.TryGetValue(featureTask.Key, out var product))
                {
                    var inAppData = inAppDataMap[featureTask.Key];
                    var planId = GetPlanId(inAppData.Type);
                    var highLightText = GetHighlightText(inAppData.Type);
                    // Only subscriptions carry a trial; 0 marks "no trial", which makes the plan's
                    // HasTrial false.
                    var trialPeriod = product.IsSubscription() ? product.GetTrialPeriodInDays() : 0;
                    // The price is taken from the product's last SKU.
                    var price = product.Skus.Last().Price;
                    
                    string pricePerMonth = null;
                    // If the monthly price cannot be parsed, the exception goes to telemetry and
                    // PricePerMonth stays null; the plan is still added.
                    try
                    {
                        pricePerMonth = product.IsSubscription() ? product.GetPricePerMonth() : null;
                    }
                    catch (Exception e)
                    {
                        telemetry.SendException("Cannot parse price per month.", e);
                    }

                    var planInfo = new UwpOfficeSuitePlanInfo(planId, featureTask.Key, features.PricingPlanShortTitle,
                        features.NumberOfAccounts, features.NumDevices.Desktop, features.NumDevices.Mobile,
                        features.StorageSize, inAppData.IsHighlighted, highLightText, inAppData.IsSelected, trialPeriod, pricePerMonth, price);
                    Plans.Add(planInfo);
                }
            }

            // The plan flagged IsSelected is preferred, otherwise the first plan. If no plan was
            // built, First throws and the catch block finishes the wizard.
            SelectedPlan = Plans.FirstOrDefault(plan => plan.IsSelected) ?? Plans.First();
            ga4Analytics.TrackPremiumShownStep1(userFlowData, ScreenName, SelectedPlan.HasTrial);
        }
        catch (Exception e)
        {
            Log.WriteError(logTag, $"Failed to show plans with ex: {e}");
            
            StepTransition.Finish();
        }
        finally
        {
            AreAddOnsLoaded = true;
        }
    }

    /// <summary>
    /// An unknown type throws, and the exception reaches InitializeAddOns' catch block, so one bad
    /// entry cancels the whole plan list.
    /// </summary>
    private string GetHighlightText(string type)
    {
        if (type == "Personal") return SharedStrings.BestSellerLabel;
        if (type == "Family") return SharedStrings.BestValueLabel;
        if (type == "HomeAndBusiness") return SharedStrings.OneOffLabel;

        throw new ArgumentException(type + " not supported");
    }

    /// <summary>
    /// Uses the same three type strings as GetHighlightText, and an unknown type fails in the same
    /// way.
    /// </summary>
    private OfficeSuitePricingPlan GetPlanId(string type)
    {

        if (type == "Personal") return OfficeSuitePricingPlan.personal;
        if (type == "Family") return OfficeSuitePricingPlan.family;
        if (type == "HomeAndBusiness") return OfficeSuitePricingPlan.home;

        throw new ArgumentException(type + " not supported");
    }
}
