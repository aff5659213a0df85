/*
 * Runs the multiple-plans wizard step. On navigation it loads Store products and backend pricing
 * features for every configured in-app in parallel, builds one plan per in-app the Store sells,
 * and preselects one. The view binds to the plan list and three commands; the upgrade command
 * stays disabled until a plan is chosen and no purchase is running. Upgrading sends the selected
 * in-app to the upgrader and records analytics. It then moves the wizard to a trial-started or
 * purchase-succeeded state, or finishes it on any other purchase status. User-flow data and the
 * clicked-by source come from the navigation arguments and are shared by analytics, purchase and
 * sign-in.
 */
using QuareFen.Localization.Resources;
using QuareFen.Logging;
using QuareFen.BrivoVia;
using MiraLor.Controls.Dialogs.Login.Bag;
using QuareFen.Telemetry;
using MiraLor.AppMode;
using MiraLor.Controls.Dialogs;
using MiraLor.Controls.Dialogs.DialogStepTransitions;
using MiraLor.Controls.Dialogs.Login.AssociateSubscription;
using MiraLor.Controls.Dialogs.MultiplePlans;
using MiraLor.Controls.Dialogs.Trial;
using MiraLor.Controls.Dialogs.TransitionArguments;
using MiraLor.DialogServices;
using MiraLor.DialogServices.Parameters;
using MiraLor.TagManager.Providers.ViewMode;
using MiraLor.Utils;
using MiraLor.Utils.Analytics;
using MiraLor.WindowsStore.GoPremiumUWP.GoPremiumUWPPrompt;
using OfficeSuite.BrivoVia.Data;
using OfficeSuite.BrivoVia.Data.SavePayment;
using OfficeSuite.TagManager.StoreInApp;
using Prism.Commands;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using Windows.Services.Store;

namespace MiraLor.WindowsStore.GoPremiumUWP.MultiplePlans;

public class MicrosoftStoreMultiplePlansViewModel : WizardStepViewModel
{
    #region Private Members
    /// <summary>
    /// Added to the user-flow data and passed with every analytics event raised by this step.
    /// </summary>
    private const string ScreenName = "Multiple plans";

    private readonly IEnumerable<MicrosoftStoreInAppData> inApps;
    private readonly IMicrosoftStore store;
    private readonly ITelemetry telemetry;
    private readonly IDialogsService dialogsService;
    private readonly IGA4Analytics ga4Analytics;
    private readonly UwpUpgrader upgrader;
    private readonly IBrivoViaService brivoViaService;
    private readonly bool isTrialAvailable;
    /// <summary>
    /// Taken at construction so Upgrade can report how long the user spent on this step before
    /// clicking premium.
    /// </summary>
    private readonly DateTime timeOfCreationUtc;

    /// <summary>
    /// Both are set only in OnNavigatedTo when the arguments are UserFlowArguments; otherwise they
    /// stay null and are passed on as null.
    /// </summary>
    private string clickedBy;
    private GA4UserFlowData userFlowData;

    private MicrosoftStoreOfficeSuitePlanInfo selectedPlan;
    private bool areAddonsLoaded;
    #endregion

    #region Constructor

    public MicrosoftStoreMultiplePlansViewModel(
        IStepTransition stepTransition,
        string defaultNavigateBackStep,

        IEnumerable<MicrosoftStoreInAppData> inApps,
        IMicrosoftStore store,
        IBrivoViaService brivoViaService,
        ITelemetry telemetry,
        IDialogsService dialogsService,
        IGA4Analytics ga4Analytics,
        UwpUpgrader upgrader,
        bool isTrialAvailable,
        IViewModeConfigurationProvider viewModeConfigProvider,
        IApplicationMode applicationMode)
        : base(stepTransition, defaultNavigateBackStep)
    {
        this.inApps = inApps;
        this.store = store;
        this.telemetry = telemetry;
        this.dialogsService = dialogsService;
        this.ga4Analytics = ga4Analytics;
        this.upgrader = upgrader;
        this.brivoViaService = brivoViaService;
        this.isTrialAvailable = isTrialAvailable;
        this.timeOfCreationUtc = DateTime.UtcNow;

        Plans = new List<MicrosoftStoreOfficeSuitePlanInfo>();
        SelectPlanCommand = new DelegateCommand<EventToCommandArgs>(SelectPlan);
        // ObservesProperty re-evaluates the can-execute check whenever SelectedPlan or IsBusy
        // change, which keeps the button disabled while plans load or a purchase runs.
        UpgradeCommand = new DelegateCommand(Upgrade, () => SelectedPlan != null && !IsBusy)
            .ObservesProperty(() => SelectedPlan)
            .ObservesProperty(() => IsBusy);
        SignInCommand = new DelegateCommand(SignIn);

        // These three flags are read once here and never refreshed, so a sign-in during the step
        // does not change IsCloseAllowed.
        IsLogged = brivoViaService.User.IsLogged;
        SignInToEdit = viewModeConfigProvider.GetViewModeConfig().SignInToEdit;
        IsViewMode = applicationMode.ViewMode.IsViewMode;
    }

    #endregion Constructor

    #region Public Properties

    public override string Id => "MultiplePlans";

    public List<MicrosoftStoreOfficeSuitePlanInfo> Plans { get; }
    public ICommand SelectPlanCommand { get; private set; }
    public ICommand UpgradeCommand { get; private set; }
    public ICommand SignInCommand { get; private set; }

    public bool AreAddOnsLoaded
    {
        get => areAddonsLoaded;
        set => SetProperty(ref areAddonsLoaded, value);
    }
    public MicrosoftStoreOfficeSuitePlanInfo SelectedPlan
    {
        get => selectedPlan;
        set => SetProperty(ref selectedPlan, value);
    }

    public bool SignInToEdit { get; private set; }
    public bool IsLogged { get; private set; }
    public bool IsViewMode { get; private set; }

    /// <summary>
    /// Closing is blocked only in view mode with sign-in-to-edit required and no logged-in user;
    /// for example, view mode with SignInToEdit true and IsLogged false gives false.
    /// </summary>
    public override bool IsCloseAllowed => !IsViewMode || !SignInToEdit || IsLogged;
    #endregion Public Properties

    public override void OnNavigatedTo(string navigateFrom, MiraLor.Controls.Dialogs.DialogStepTransitions.ITransitionArguments transitionArguments)
    {
        // The load is not awaited, so navigation continues at once; InitializeAddOns catches its
        // own failures and always resets AreAddOnsLoaded.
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
        // CommandParameter must be a MicrosoftStoreOfficeSuitePlanInfo, or the cast throws.
        MicrosoftStoreOfficeSuitePlanInfo plan = (MicrosoftStoreOfficeSuitePlanInfo)args.CommandParameter;
        if (plan != SelectedPlan)
        {
            SelectedPlan = plan;
        }
    }

    private void SignIn()
    {
        // The wizard is finished before the login dialog opens, so the two are not shown together.
        stepTransition.Finish();

        var parameters = new LoginDialogParameters(clickedBy, SharedStrings.SignInButtonText, SharedStrings.LoginDialogBasicEditingDescription);

        dialogsService.ShowLoginDialog(parameters);
    }

    private async void Upgrade()
    {
        // Setting IsBusy disables UpgradeCommand until the purchase completes, which blocks a
        // second purchase.
        IsBusy = true;

        TimeSpan elapsedSinceCreation = timeOfCreationUtc.SinceUtcNow();
        ga4Analytics.TrackPremiumClicked(userFlowData, ScreenName, SelectedPlan.HasTrial, elapsedSinceCreation);

        UwpUpgradeResult result = await upgrader.Upgrade(SelectedPlan.InApp, clickedBy);
        if (result.StorePurchaseStatus == StorePurchaseStatus.Succeeded)
        {
            // Trial plans report "regular" and paid plans report "upgrade" as the purchase-attempt
            // label.
            string numberOfTry = SelectedPlan.HasTrial ? "regular" : "upgrade";

            string offerType = new GA4OfferTypeEvaluator().Evaluate(SelectedPlan.HasTrial);

            PaymentPayload paymentPayload = result.PaymentData.Payment.Payload;

            ga4Analytics.TrackPurchaseSuccess(
                numberOfTry,
                string.Empty,
                paymentPayload.PurchaseProduct,
                SelectedPlan.InApp,
                paymentPayload.BillingPeriod,
                paymentPayload.TrialPeriod,
                userFlowData,
                offerType,
                result.StoreProduct.IsSubscription(),
                result.StoreProduct.IsTrial());

            // Trial plans go to a trial-started screen built from the Store trial period; other
            // plans go to the purchase-succeeded screen with the payment-save result.
            if (SelectedPlan.HasTrial)
            {
                var trialStartedArguments = new TrialStartedArguments(
                    result.StoreProduct.GetTrialPeriodUnit(),
                    result.StoreProduct.GetTrialPeriod());

                stepTransition.GoToState("TrialStarted", trialStartedArguments);
            }
            else
            {
                User user = brivoViaService.User;
                // An empty alias is passed when no user is signed in.
                string alias = user.IsLogged ? user.CurrentAlias : string.Empty;

                var associationResultArguments = new AssociationResultArguments(result.PaymentData.SavePaymentResult, alias);

                stepTransition.GoToState("UwpPurchaseSucceeded", associationResultArguments);
            }
        }
        else
        {
            // Any status other than Succeeded, including cancellation, closes the wizard without a
            // result screen.
            stepTransition.Finish();
        }

        IsBusy = false;
    }
    #region Private Methods

    private async Task InitializeAddOns()
    {
       
        // Set to false while loading; the finally block sets it back to true on both success and
        // failure.
        AreAddOnsLoaded = false;

        // The set removes duplicate in-app ids, so each is requested only once. Duplicate InApp
        // values in inApps still make the later inApps.ToDictionary throw, and the catch then
        // finishes the step.
        HashSet<string> inAppSet = inApps.Select(inAppData => inAppData.InApp).ToHashSet();

        // Started without awaiting, so the Store query runs alongside the backend feature requests
        // below.
        var getProductsTask = store.GetSellableProductsAsync(inAppSet);

        var tasks = new List<Task>() { getProductsTask };

        Dictionary<string, Task<FeaturesResult>> pricingPlanTasksByInApp = new();
        foreach (string inApp in inAppSet)
        {
            Task<FeaturesResult> getFeaturesInAppTask = brivoViaService.Api.GetFeaturesInapp(
                inApp,
                CancellationToken.None);

            pricingPlanTasksByInApp.Add(inApp, getFeaturesInAppTask);
        }

        try
        {
            tasks.AddRange(pricingPlanTasksByInApp.Values);

            // If any task fails, WhenAll rethrows and the catch logs the error and finishes the
            // step; a single failed feature request therefore shows no plans at all.
            await Task.WhenAll(tasks);

            // Already complete after WhenAll; the await only gets its result.
            var products = await getProductsTask;

            // Store products are keyed by offer token so they can be matched to in-app ids.
            var productsByInApp = products.ToDictionary(product => product.InAppOfferToken, product => product);
            var inAppDataByInApp = inApps.ToDictionary(inAppData => inAppData.InApp, inAppData => inAppData);

            foreach ((string inApp, Task<FeaturesResult> pricingPlanTask) in pricingPlanTasksByInApp)
            {
                FeaturesResult pricingPlanResult = await pricingPlanTask;
                // In-apps the Store does not return as sellable get no plan entry.
                if (!productsByInApp.TryGetValue(inApp, out StoreProduct storeProduct))
                {
                    continue;
                }

                // GetPlanId and GetHighlightText throw for any type other than Personal, Family or
                // HomeAndBusiness, which aborts the whole load through the catch.
                string type = inAppDataByInApp[inApp].Type;
                
                OfficeSuitePricingPlan planId = GetPlanId(type);
                string highlightText = GetHighlightText(type);
                // Only subscriptions report trial days; any other product gets 0, which makes
                // HasTrial false.
                uint trialPeriod = storeProduct.IsSubscription() ? storeProduct.GetTrialPeriodInDays() : 0;
                // The displayed price is taken from the product's last SKU.
                var price = storeProduct.Skus.Last().Price;
                string pricePerMonth = null;
                // A failed per-month price is only reported to telemetry; the plan is still added
                // with a null PricePerMonth.
                try
                {
                    pricePerMonth = storeProduct.IsSubscription() ? storeProduct.GetPricePerMonth() : null;
                    
                }
                catch (Exception e)
                {
                    telemetry.SendException("Cannot parse price per month.", e);
                }
                // A missing number of accounts becomes 0.
                var plan = new MicrosoftStoreOfficeSuitePlanInfo(planId, inApp, pricingPlanResult.PricingPlanShortTitle, pricingPlanResult.NumberOfAccounts.GetValueOrDefault(),
                    pricingPlanResult.NumDevices.Desktop, pricingPlanResult.NumDevices.Mobile, pricingPlanResult.StorageSize,
                    inAppDataByInApp[inApp].IsHighlighted, highlightText, inAppDataByInApp[inApp].IsSelected, trialPeriod, pricePerMonth, price);

                Plans.Add(plan);
            }

            // Preselects the first plan marked IsSelected, or else the first plan; if no plan was
            // built, First throws and the catch finishes the step.
            SelectedPlan = Plans.FirstOrDefault(plan => plan.IsSelected) ?? Plans.First();
            ga4Analytics.TrackPremiumShownStep1(userFlowData, ScreenName, SelectedPlan.HasTrial);
        }
        catch (Exception ex)
        {
            string _tag = nameof(MicrosoftStoreMultiplePlansViewModel);
            Log.WriteError(_tag, $"Failed to show plans with ex: {ex}");
            // Finishing here closes the wizard instead of showing an empty plan list.
            stepTransition.Finish();
        }
        finally
        {
            AreAddOnsLoaded = true;
        }
    }



    /// <summary>
    /// Maps the in-app type to its badge label: Personal is best seller, Family is best value,
    /// HomeAndBusiness is one-off.
    /// </summary>
    string GetHighlightText(string type)
    {
        if (type == "Personal")
        {
            return SharedStrings.BestSellerLabel;
        }

        if (type == "Family")
        {
            return SharedStrings.BestValueLabel;
        }

        if (type == "HomeAndBusiness")
        {
            return SharedStrings.OneOffLabel;
        }

        throw new ArgumentException($"{type} not supported");
    }

    /// <summary>
    /// Maps the in-app type to its pricing-plan id; HomeAndBusiness maps to the home plan.
    /// </summary>
    OfficeSuitePricingPlan GetPlanId(string type)
    {
        if (type == "Personal")
        {
            return OfficeSuitePricingPlan.personal;
        }

        if (type == "Family")
        {
            return OfficeSuitePricingPlan.family;
        }

        if (type == "HomeAndBusiness")
        {
            return OfficeSuitePricingPlan.home;
        }

        throw new ArgumentException($"{type} not supported");
    }
    #endregion Private Methods
}
