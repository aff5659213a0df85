/*
 * Lets the user pick a premium plan in the UWP store build, performs the purchase, and also serves
 * as a wizard step. OnDialogOpened takes the budget and expensive plans from GoPremiumParameters
 * and fetches backend features and sellable store products for their in-apps in parallel. It turns
 * each matching pair into a TelreZoPlanInfo and hands the set to the base PlansViewModel. The
 * upgrade command runs Upgrade, which buys the chosen in-app through UwpUpgrader and moves the
 * wizard to a success state, an association-failure state or finish.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using QuareFen.Core.Contracts.Interfaces;
using QuareFen.Framework.Wpf.DialogService;
using QuareFen.BrivoVia;
using OfficeSuite.BrivoVia.Data;
using OfficeSuite.BrivoVia.Extensions;
using OfficeSuite.TagManager.Data.Xml;
using Prism.Commands;
using MiraLor.AppMode;
using MiraLor.Controls.Dialogs;
using MiraLor.Controls.Dialogs.DialogStepTransitions;
using MiraLor.Controls.Dialogs.Trial.TrialAvailability;
using MiraLor.Controls.Dialogs.TransitionArguments;
using MiraLor.Utils;
using MiraLor.Utils.Analytics;
using MiraLor.WindowsStore;
using MiraLor.WindowsStore.GoPremiumUWP.GoPremiumUWPPrompt;
using Synchronizer.Localization.Resources;
using SynchronizerApp.DialogServices;
using SynchronizerApp.Dialogs.DialogParameters;
using SynchronizerApp.ViewModels;
using Windows.Services.Store;

namespace SynchronizerApp.Upgrade.ViewModels
{
    public class UwpDrivePlansViewModel : PlansViewModel, IWizardStep
    {
        private readonly UwpUpgrader upgrader;
        private readonly IBrivoViaService brivoViaService;
        private readonly IMicrosoftStore microsoftStore;
        private readonly IDialogService dialogService;
        private readonly ILogger logger;
        /// <summary>
        /// Upgrade calls GoToState and Finish on stepTransition. userFlowData is captured in
        /// OnDialogOpened and reused for click and purchase tracking.
        /// </summary>
        private IStepTransition stepTransition;
        private string navigateBackStepId;
        private GA4UserFlowData userFlowData;

        public UwpDrivePlansViewModel(IStepTransition stepTransition,
            string defaultNavigateBackStep,
            UwpUpgrader upgrader,
            IApplicationMode appMode,
            IBrivoViaService brivoViaService,
            IMicrosoftStore microsoftStore,
            IDialogService dialogService,
            ILogger logger,
            IGA4Analytics ga4Analytics,
            ITrialAvailability trialAvailability)
            : base(appMode, ga4Analytics, trialAvailability)
        {
            this.stepTransition = stepTransition;
            NavigateBackStepId = defaultNavigateBackStep;

            this.upgrader = upgrader;
            this.brivoViaService = brivoViaService;
            this.microsoftStore = microsoftStore;
            this.dialogService = dialogService;
            this.logger = logger;
            // The command can run only while IsBusy is false. ObservesProperty makes Prism
            // re-query CanExecute whenever IsBusy changes, so plan buttons are disabled during a
            // purchase.
            upgradeCommand = new DelegateCommand<TelreZoPlanInfo>(Upgrade, plan => !IsBusy).ObservesProperty(() => IsBusy);
        }

        /// <summary>
        /// Fixed id of this step within the wizard.
        /// </summary>
        public string Id => "GoPremiumPrompt";

        public string NavigateBackStepId
        {
            get => navigateBackStepId;
            protected set => SetProperty(ref navigateBackStepId, value);
        }

        /// <summary>
        /// Closing is always allowed. The IWizardStep hooks below are empty and virtual, so a
        /// subclass can react to navigation or closing.
        /// </summary>
        public virtual bool IsCloseAllowed => true;

        public virtual void OnNavigatedFrom()
        {
        }

        public virtual void OnNavigatedTo(string navigateFrom)
        {
        }

        public virtual void OnNavigatedTo(string navigateFrom, ITransitionArguments transitionArguments)
        {
        }

        public virtual void OnWizardExplicitClose()
        {
        }

        public virtual void OnWizardClosing(Action cancelAction)
        {
        }

        /// <summary>
        /// Acts only on GoPremiumParameters. Any other value leaves the dialog without plans and
        /// does not close it. Because the method is async void, failures are handled by the catch
        /// below, which logs them, shows a generic error and requests close.
        /// </summary>
        public override async void OnDialogOpened(IDialogParameters parameters)
        {
            if (parameters is GoPremiumParameters goPremiumParameters)
            {
                userFlowData = goPremiumParameters.UserFlowData;

                TrackPremiumShownStep1(userFlowData);

                var budgetPlan = goPremiumParameters.BudgetPlan;
                var expensivePlan = goPremiumParameters.ExpensivePlan;

                try
                {
                    // storePlans holds the in-apps queried in the store. default.TELREZO is added
                    // only to the features request, because the default plan needs features but no
                    // store price.
                    var storePlans = CollectInApps(budgetPlan, expensivePlan);
                    const string basic5inApp = "default.TELREZO";
                    var prefetchFeaturesStorePlans = new List<string>(storePlans)
                    {
                        basic5inApp
                    };

                    // The features request is started without being awaited. It runs while store
                    // products are fetched and is awaited only after both yearly products are
                    // confirmed.
                    var inAppsFeaturesTask = brivoViaService.Api.GetFeaturesInApps(prefetchFeaturesStorePlans);

                    var storePlanInfo = await microsoftStore.GetSellableProductsAsync(storePlans);
                    // Keyed by InAppOfferToken so the lookups below can use in-app ids. A
                    // duplicate token makes ToDictionary throw ArgumentException, which the catch
                    // handles.
                    var storeProducts = storePlanInfo.ToDictionary(product => product.InAppOfferToken,
                        product => product);

                    // Both yearly products are required and the monthly ones are optional. If
                    // either yearly in-app is missing from the store, the user is told the product
                    // was not found and the dialog closes.
                    if (storeProducts.ContainsKey(budgetPlan.YearlyInApp) && storeProducts.ContainsKey(expensivePlan.YearlyInApp))
                    {
                        var inAppsFeatures = await inAppsFeaturesTask;

                        // The indexers throw KeyNotFoundException when the features lack the
                        // default or a yearly in-app, and the catch turns that into the generic
                        // error. Monthly plans come back null when unavailable.
                        var basic5Plan = CreateDefaultPlan(inAppsFeatures[basic5inApp], basic5inApp);
                        var basicYearlyPlan = CreateYearlyPlanInfo(TelreZoPlan.BudgetYearly, budgetPlan, inAppsFeatures, storeProducts);
                        var basicMonthlyPlan = GetMonthlyPlanInfo(TelreZoPlan.BudgetMonthly, budgetPlan, inAppsFeatures, storeProducts);
                        var premiumYearlyPlan = CreateYearlyPlanInfo(TelreZoPlan.ExpensiveYearly, expensivePlan, inAppsFeatures, storeProducts);
                        var premiumMonthlyPlan = GetMonthlyPlanInfo(TelreZoPlan.ExpensiveMonthly, expensivePlan, inAppsFeatures, storeProducts);

                        var plansParameters = new PlansParameters(basic5Plan,
                            basicYearlyPlan,
                            basicMonthlyPlan,
                            premiumYearlyPlan,
                            premiumMonthlyPlan);

                        base.OnDialogOpened(plansParameters);
                    }
                    else
                    {
                        dialogService.ShowInfoNotification(QuareFen.Localization.Resources.SharedStrings.OSS_FailedToFindWindowsStoreProduct, DriveStrings.OSS_MessageBoxTitle);
                        RaiseRequestClose(null);
                    }
                }
                catch (Exception ex)
                {
                    logger.LogError($"Go Premium failed.", ex);
                    dialogService.ShowErrorNotification(LocalizationMessages.GenericErrorMessage, LocalizationMessages.MessageTitle);
                    RaiseRequestClose(null);
                }
            }
        }

        /// <summary>
        /// Runs from upgradeCommand and buys plan.InApp, passing the plan id's enum name as the
        /// second argument. On Succeeded the purchase is tracked, and a ProfileContext with the
        /// current alias is passed to the next step. Only a SavePaymentResult status of exactly
        /// "ok" counts as associated; a null PaymentData or result compares unequal and leads to
        /// AssociateSubscriptionFailed. Any other store status finishes the wizard.
        /// </summary>
        protected override async void Upgrade(TelreZoPlanInfo plan)
        {
            TrackPremiumClicked(userFlowData);
            IsBusy = true;

            var uwpUpgradeResult = await upgrader.Upgrade(plan.InApp, plan.Id.ToString());

            if (uwpUpgradeResult.StorePurchaseStatus == StorePurchaseStatus.Succeeded)
            {
                ga4Analytics.TrackPurchaseSuccess(uwpUpgradeResult, plan.InApp, trialAvailability.IsTrialAvailable, userFlowData);
                ProfileContext profileContext = new(brivoViaService.User.CurrentAlias);
                if (uwpUpgradeResult.PaymentData?.SavePaymentResult?.Status == "ok")
                {
                    stepTransition.GoToState("UwpPurchaseSucceeded", profileContext);
                }
                else
                {
                    stepTransition.GoToState("AssociateSubscriptionFailed", profileContext);
                }
            }
            else
            {
                stepTransition.Finish();
            }

            // Cleared only after the transition call, which re-enables the command.
            IsBusy = false;
        }

        private TelreZoPlanInfo CreateYearlyPlanInfo(
            TelreZoPlan id,
            PlanInfo planInfo,
            Dictionary<string, FeaturesResult> inAppsFeatures,
            Dictionary<string, StoreProduct> storeProducts)
        {
            // Uses indexers, so both maps must contain the plan's yearly in-app.
            var yearlyIap = inAppsFeatures[planInfo.YearlyInApp];
            var yearlyStore = storeProducts[planInfo.YearlyInApp];

            return CreatePlanInfo(id, planInfo, yearlyIap, yearlyStore, yearly: true);
        }

        private TelreZoPlanInfo CreatePlanInfo(
            TelreZoPlan id,
            PlanInfo planInfo,
            FeaturesResult features,
            StoreProduct storeProduct,
            bool yearly)
        {
            // The day count from GetDaysKeptInBin fills OSS_Personal_Feature2. A plan counts as an
            // upgrade only on a strictly higher storage tier than the current purchase.
            var daysKeptInBin = GetDaysKeptInBin(features.BinPurgePeriod);
            var binText = string.Format(DriveStrings.OSS_Personal_Feature2, daysKeptInBin);
            var isUpgrade = features.StorageTier > appMode.Purchase.StorageTier;
            var isTrial = storeProduct.IsTrial();
            var price = storeProduct.GetPaidPrice();
            var priceValue = price.ParseDouble();
            // The yearly flag decides which of the plan's two in-apps is recorded, so a monthly
            // plan info carries the monthly in-app.
            var inApp = yearly ? planInfo.YearlyInApp : planInfo.MonthlyInApp;

            return new TelreZoPlanInfo(id, inApp, price.FormattedPrice, features.StorageTitle,
                binText, features.StorageSize, features.StorageTier, isUpgrade, features.UploadFileSizeLimit,
                planInfo.IsBestValue, isTrial, priceValue);
        }

        private TelreZoPlanInfo GetMonthlyPlanInfo(
            TelreZoPlan id,
            PlanInfo planInfo,
            Dictionary<string, FeaturesResult> inAppsFeatures,
            Dictionary<string, StoreProduct> storePlans)
        {
            // Returns null unless MonthlyInApp is set and present in both the store products and
            // the features. The null check comes first because Dictionary lookups throw
            // ArgumentNullException on a null key.
            if (planInfo.MonthlyInApp != null &&
                storePlans.TryGetValue(planInfo.MonthlyInApp, out var storeProduct) &&
                inAppsFeatures.TryGetValue(planInfo.MonthlyInApp, out var features))
            {
                return CreatePlanInfo(id, planInfo, features, storeProduct, yearly: false);
            }

            return null;
        }
    }
}
