/*
 * Two dialog view models prepare premium offers by fetching each plan's feature data from
 * brivoViaService.Api and its pricing from checkoutService, then merging both into TelreZoPlanInfo
 * records. WpfAnotherStoreSubscriptionViewModel builds one yearly offer and starts a wizard whose
 * step factory reads fields saved in OnDialogOpened. WpfGoPremiumViewModel builds a free offer,
 * two yearly offers and up to two monthly offers for its base class, and in Upgrade turns the
 * chosen offer into cart parameters returned as the dialog result. Failures show an error and
 * close the dialog with a null result.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using QuareFen.Framework.Wpf.DialogService;
using QuareFen.Core.Contracts.Interfaces;
using QuareFen.BrivoVia;
using QuareFen.BrivoVia.DeviceIdentification;
using MiraLor.Controls.Dialogs;
using MiraLor.Utils.Analytics;
using MiraLor.DialogServices;
using MiraLor.Help;
using MiraLor.BrivoVia.Upgrade;
using MiraLor.WebServices;
using OfficeSuite.TagManager.Data.Xml;
using Synchronizer.Localization.Resources;
using SynchronizerApp.Web;
using SynchronizerApp.Dialogs.DialogParameters;
using SynchronizerApp.Dialogs.DialogResults;
using SynchronizerApp.DialogServices;
using SynchronizerApp.Services;
using MiraLor.AppMode;
using OfficeSuite.BrivoVia.Contracts;
using OfficeSuite.BrivoVia.Data;
using OfficeSuite.BrivoVia.Extensions;
using SynchronizerApp.ViewModels;
using IDialogService = SynchronizerApp.DialogServices.IDialogService;
using ITrialAvailability = MiraLor.Controls.Dialogs.Trial.TrialAvailability.ITrialAvailability;

namespace SynchronizerApp.Upgrade.ViewModels;

public class WpfAnotherStoreSubscriptionViewModel : WizardViewModel
{
    private readonly ISynchronizerUrlBuilder urlBuilder;
    private readonly IBrivoViaService brivoViaService;
    private readonly ILogger logger;
    private readonly IDeviceIdService deviceIdService;
    private readonly HelpCenter helpCenter;
    private readonly ICheckoutService checkoutService;
    private readonly IApplicationMode appMode;
    private readonly IDialogService dialogService;
    private readonly IUpgradeService upgradeService;
    /// <summary>
    /// Both are set together in OnDialogOpened just before the first step starts. They stay null if
    /// the dialog opens with other parameters or the fetch fails.
    /// </summary>
    private TelreZoPlanInfo? newPlanInfo;
    private WpfAnotherStoreSubscriptionParamenters? anotherStoreParameters;

    public WpfAnotherStoreSubscriptionViewModel(
        ISynchronizerUrlBuilder urlBuilder,
        IBrivoViaService brivoViaService,
        HelpCenter helpCenter,
        ICheckoutService checkoutService,
        IApplicationMode appMode,
        IDialogService dialogService,
        IUpgradeService upgradeService,
        ILogger logger,
        IDeviceIdService deviceIdService)
    {
        this.urlBuilder = urlBuilder;
        this.brivoViaService = brivoViaService;
        this.helpCenter = helpCenter;
        this.checkoutService = checkoutService;
        this.appMode = appMode;
        this.dialogService = dialogService;
        this.upgradeService = upgradeService;
        this.logger = logger;
        this.deviceIdService = deviceIdService;
    }

    /// <summary>
    /// Declared async void, so the try block has to catch everything, including faults from
    /// GetPersonalPlans and the network calls. An exception escaping an async void method is
    /// rethrown on the synchronization context rather than returned to a caller. Parameters of any
    /// other type leave the wizard without a first step.
    /// </summary>
    public override async void OnDialogOpened(IDialogParameters parameters)
    {
        if (parameters is WpfAnotherStoreSubscriptionParamenters anotherStoreParameters)
        {
            try
            {
                // Only the second tuple element is used; its yearly in-app id is priced and paired
                // with the ExpensiveYearly plan id.
                PlanInfo possiblePlans = upgradeService.GetPersonalPlans().Item2;
                var productToExtend = await GetProductToExtendTo(
                    possiblePlans.YearlyInApp,
                    TelreZoPlan.ExpensiveYearly,
                    DriveStrings.OSS_Personal_Feature2,
                    possiblePlans.IsBestValue);
                // A null feature or store result comes back as a false first element. This path
                // shows the generic error without logging.
                if (!productToExtend.Item1)
                {
                    dialogService.ShowGenericError();
                    OnRequestClose(null);

                    return;
                }

                // Both fields must be set before InitializeFirstStep, because creating the prompt
                // step reads them through null-forgiving operators.
                newPlanInfo = productToExtend.Item3;
                this.anotherStoreParameters = anotherStoreParameters;
                InitializeFirstStep("ExtendPremium.ExtendAnotherStorePlanPrompt");
            }
            catch (Exception ex)
            {
                logger.LogError("Extend Premium failed.", ex);
                dialogService.ShowErrorNotification(LocalizationMessages.GenericErrorMessage, LocalizationMessages.MessageTitle);
                OnRequestClose(null);
            }
        }
    }

    /// <summary>
    /// Builds a step view model on demand from its id, and any unknown id throws ArgumentException.
    /// The existing-subscription step reads the current user and device id when it is created,
    /// while the prompt step depends on the fields saved in OnDialogOpened.
    /// </summary>
    protected override IWizardStep CreateStepViewModel(string stepId)
    {
        return stepId switch
        {
            "AnotherStoreExistingSubscription" => new AnotherStoreSubscriptionViewModel(
                this,
                null,
                brivoViaService.User,
                deviceIdService.GetDeviceId(),
                urlBuilder,
                helpCenter,
                logger),
            "ExtendPremium.ExtendAnotherStorePlanPrompt" => new ExtendAnotherStorePlanViewModel(
                this,
                null,
                newPlanInfo!,
                anotherStoreParameters!.OriginStoreId,
                anotherStoreParameters!.OriginStoreName),
            _ => throw new ArgumentException("Not supported Step")
        };
    }

    /// <summary>
    /// Returns success, store plan and merged plan info. Success is false with both nulls whenever
    /// either lookup yields null, while a faulted request makes WhenAll throw so the caller's catch
    /// handles it.
    /// </summary>
    private async Task<(bool, Plan?, TelreZoPlanInfo?)> GetProductToExtendTo(string inApp, TelreZoPlan plan, string restoreFilesFormat, bool isBestValue)
    {
        // Both requests start before either is awaited, so they run concurrently. After WhenAll,
        // the two awaits only read results that are already finished.
        var inAppFeaturesTask = brivoViaService.Api.GetFeaturesInapp(inApp, CancellationToken.None);
        var storeProductTask = checkoutService.GetPlanInfo(inApp);

        await Task.WhenAll(inAppFeaturesTask, storeProductTask);

        var inAppFeatures = await inAppFeaturesTask;
        var storeProduct = await storeProductTask;

        if (inAppFeatures != null && storeProduct != null)
        {
            bool isTrial = storeProduct.HasTrial();
            double price = (double)storeProduct.Price.Full;
            var telreZoInfo = CreateTelreZoPlanInfo(
                plan,
                inAppFeatures,
                storeProduct.Price.FullPrice,
                restoreFilesFormat,
                inApp,
                isBestValue,
                isTrial,
                price);

            return (true, storeProduct, telreZoInfo);
        }

        return (false, null, null);
    }

    private TelreZoPlanInfo CreateTelreZoPlanInfo(
        TelreZoPlan id,
        FeaturesResult featuresResult,
        string formattedPrice,
        string restoreFilesFormat,
        string inApp,
        bool isBestValue,
        bool isTrial,
        double price)
    {
        // restoreFilesFormat must hold a {0} placeholder for the day count. upgrade is true only
        // when the offered storage tier is strictly above the current purchase tier, so an equal
        // tier gives false.
        int daysKeptInBin = GetDaysKeptInBin(featuresResult.BinPurgePeriod);
        string restoreFilesText = string.Format(restoreFilesFormat, daysKeptInBin);
        bool upgrade = featuresResult.StorageTier > appMode.Purchase.StorageTier;

        return new TelreZoPlanInfo(
            id,
            inApp,
            formattedPrice,
            featuresResult.StorageTitle,
            restoreFilesText,
            featuresResult.StorageSize,
            featuresResult.StorageTier,
            upgrade,
            featuresResult.UploadFileSizeLimit,
            isBestValue,
            isTrial,
            price);
    }

    /// <summary>
    /// Converts milliseconds to whole days by truncation: 2,592,000,000 ms gives 30, and
    /// 129,600,000 ms, which is 1.5 days, gives 1.
    /// </summary>
    private int GetDaysKeptInBin(long binPurgePeriod) =>
        (int)TimeSpan.FromMilliseconds(binPurgePeriod).TotalDays;
}

public class WpfGoPremiumViewModel : PlansViewModel, IDialogAware
{
    private readonly ITrialAvailability trialAvailability;
    private readonly IBrivoViaService brivoViaService;
    private readonly ICheckoutService checkoutService;
    private readonly IDialogService dialogService;
    private readonly ILogger logger;
    private GA4UserFlowData? userFlowData;
    /// <summary>
    /// Saved in OnDialogOpened. Upgrade reads it with a null-forgiving operator and relies on its
    /// own catch if it was never set.
    /// </summary>
    private PlansInfo? storeProducts;

    public WpfGoPremiumViewModel(
        ITrialAvailability trialAvailability,
        IBrivoViaService brivoViaService,
        ICheckoutService checkoutService,
        IApplicationMode appMode,
        IDialogService dialogService,
        ILogger logger,
        IGA4Analytics ga4Analytics)
        : base(appMode, ga4Analytics, trialAvailability)
    {
        this.trialAvailability = trialAvailability;
        this.brivoViaService = brivoViaService;
        this.checkoutService = checkoutService;
        this.dialogService = dialogService;
        this.logger = logger;
    }

    public override async void OnDialogOpened(IDialogParameters parameters)
    {
        if (parameters is GoPremiumParameters goPremiumParameters)
        {
            this.userFlowData = goPremiumParameters.UserFlowData;
            // The shown event is tracked before any fetch, so it is recorded even when loading
            // later fails.
            TrackPremiumShownStep1(userFlowData);
            var budgetPlan = goPremiumParameters.BudgetPlan;
            var expensivePlan = goPremiumParameters.ExpensivePlan;

            var storePlansInApps = CollectInApps(budgetPlan, expensivePlan);

            // This in-app id is added only to the features request, for the free offer; it is
            // never priced through checkoutService.
            const string basic5inApp = "default.TELREZO";
            var inAppsFeatures = storePlansInApps.Concat(new[] { basic5inApp });

            try
            {
                // The features request starts without being awaited, so it overlaps the store
                // pricing call.
                var inAppsFeaturesTask = brivoViaService.Api.GetFeaturesInApps(
                    inAppsFeatures,
                    CancellationToken.None);

                storeProducts = await checkoutService.GetPlansInfo(storePlansInApps);

                // Both yearly products must have store pricing. Monthly ones are optional and are
                // checked later in GetMonthlyPlanInfo.
                if (!storeProducts.Plans.ContainsKey(budgetPlan.YearlyInApp) ||
                    !storeProducts.Plans.ContainsKey(expensivePlan.YearlyInApp))
                {
                    logger.LogError("Go Premium failed.");
                    dialogService.ShowErrorNotification(LocalizationMessages.GenericErrorMessage, LocalizationMessages.MessageTitle);
                    RaiseRequestClose(null);

                    return;
                }

                // Indexing this dictionary, here or in CreateYearlyPlanInfo, throws
                // KeyNotFoundException if an expected in-app is absent, and that exception lands
                // in UpgradeFailed.
                var telreZoPlansInfo = await inAppsFeaturesTask;

                var free = CreateDefaultPlan(telreZoPlansInfo[basic5inApp], basic5inApp);
                var budgetYearly = CreateYearlyPlanInfo(TelreZoPlan.BudgetYearly, budgetPlan, telreZoPlansInfo, storeProducts.Plans);
                var budgetMonthly = GetMonthlyPlanInfo(TelreZoPlan.BudgetMonthly, budgetPlan, telreZoPlansInfo, storeProducts.Plans);
                var expensiveYearly = CreateYearlyPlanInfo(TelreZoPlan.ExpensiveYearly, expensivePlan, telreZoPlansInfo, storeProducts.Plans);
                var expensiveMonthly = GetMonthlyPlanInfo(TelreZoPlan.ExpensiveMonthly, expensivePlan, telreZoPlansInfo, storeProducts.Plans);

                var plansParameters = new PlansParameters(free, budgetYearly, budgetMonthly, expensiveYearly, expensiveMonthly);
                base.OnDialogOpened(plansParameters);
            }
            catch (Exception ex)
            {
                UpgradeFailed(ex);
            }
        }
    }

    /// <summary>
    /// Looks up the chosen offer's store product by in-app id. If none matches, First throws and
    /// the catch shows an error and closes with null instead of a cart result.
    /// </summary>
    protected override void Upgrade(TelreZoPlanInfo plan)
    {
        TrackPremiumClicked(userFlowData);

        bool canStartTrial = trialAvailability.CanStartTrial(plan.InApp);

        string screenName = "GoPremiumDialog";
        string source = string.Empty;

        try
        {
            var storeProduct = storeProducts!.Plans.First(p => p.Key == plan.InApp).Value;

            // The currency comes from the shared plans response rather than the product, and a
            // mobile device count above zero becomes the boolean flag.
            var redirectParams = new CartRedirectParams(
                storeProduct.AdditionalInfo.PurchaseProduct,
                storeProduct.BillingPeriod,
                storeProduct.TrialPeriod, 
                storeProducts.Currency.Code,
                storeProduct.Price.Sell,
                storeProduct.AdditionalInfo.StorageInBytes,
                storeProduct.AdditionalInfo.DevicesMobile > 0);

            var cartParams = new CartParams(
                screenName,
                source, 
                canStartTrial,
                plan.InApp,
                string.Empty,
                redirectParams, 
                false,
                true, 
                1);

            var result = new WpfGoPremiumDialogResult(cartParams, ScreenName);
            RaiseRequestClose(result);
        }
        catch
        {
            logger.LogError("Go Premium upgrade failed.");
            dialogService.ShowErrorNotification(LocalizationMessages.GenericErrorMessage, LocalizationMessages.MessageTitle);
            RaiseRequestClose(null);
        }
    }

    /// <summary>
    /// Uses indexers, so a missing key throws. The caller already checked the store keys but not
    /// the feature keys.
    /// </summary>
    private TelreZoPlanInfo CreateYearlyPlanInfo(
        TelreZoPlan id,
        PlanInfo planInfo,
        Dictionary<string, FeaturesResult> inAppsFeatures,
        Dictionary<string, Plan> storePlans)
    {
        var featuresResult = inAppsFeatures[planInfo.YearlyInApp];
        var storePlan = storePlans[planInfo.YearlyInApp];

        return CreatePlanInfo(id, planInfo, featuresResult, storePlan, true);
    }

    /// <summary>
    /// Unlike the another-store path, trial status here comes from trialAvailability for the chosen
    /// yearly or monthly in-app, and the restore text always uses OSS_Personal_Feature2.
    /// </summary>
    private TelreZoPlanInfo CreatePlanInfo(TelreZoPlan id, PlanInfo planInfo, FeaturesResult features, Plan storePlan, bool yearly)
    {
        int daysKeptInBin = GetDaysKeptInBin(features.BinPurgePeriod);
        string restoreFilesText = string.Format(DriveStrings.OSS_Personal_Feature2, daysKeptInBin);
        bool upgrade = features.StorageTier > appMode.Purchase.StorageTier;
        string productId = yearly ? planInfo.YearlyInApp : planInfo.MonthlyInApp;
        bool isTrial = trialAvailability.CanStartTrial(productId);

        return new TelreZoPlanInfo(
            id,
            productId,
            storePlan.Price.FullPrice,
            features.StorageTitle,
            restoreFilesText,
            features.StorageSize,
            features.StorageTier,
            upgrade,
            features.UploadFileSizeLimit,
            planInfo.IsBestValue,
            isTrial,
            (double)storePlan.Price.Full);
    }

    private TelreZoPlanInfo? GetMonthlyPlanInfo(
        TelreZoPlan id,
        PlanInfo planInfo,
        Dictionary<string, FeaturesResult> inAppsFeatures,
        Dictionary<string, Plan> storePlans)
    {
        // The null check runs first because Dictionary.TryGetValue throws ArgumentNullException
        // for a null key. A missing entry in either dictionary yields null rather than an
        // exception.
        if (planInfo.MonthlyInApp is not null &&
            storePlans.TryGetValue(planInfo.MonthlyInApp, out var storePlan) &&
            inAppsFeatures.TryGetValue(planInfo.MonthlyInApp, out var features))
        {
            return CreatePlanInfo(id, planInfo, features, storePlan, false);
        }

        return null;
    }

    /// <summary>
    /// Logs at warning level with the exception, then shows the notification and closes with a null
    /// result.
    /// </summary>
    private void UpgradeFailed(Exception ex)
    {
        logger.LogWarn("Go Premium failed.", ex);
        dialogService.ShowErrorNotification(LocalizationMessages.GenericErrorMessage, LocalizationMessages.MessageTitle);
        RaiseRequestClose(null);
    }
}
