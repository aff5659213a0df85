/*
 * Drives a wizard that moves an existing store subscriber onto a higher plan. OnWizardOpened first
 * resolves the sellable store product and the backend features for the target yearly in-app
 * through GetProductToExtendTo. It then chooses a first step by the runtime type of the dialog
 * parameters and keeps the plan, products, origin store and analytics data in fields.
 * CreateStepViewModel later builds each step view model from those fields by step id, so the
 * fields must be filled before the first step is initialized. CreateTelreZoPlanInfo and
 * GetDaysKeptInBin turn backend features and store prices into the plan description the steps
 * show.
 */
using System;
using System.Threading.Tasks;

using Windows.Services.Store;

using QuareFen.Core.Contracts;
using QuareFen.Core.Contracts.Interfaces;
using QuareFen.Framework.Wpf.DialogService;
using QuareFen.BrivoVia;
using QuareFen.BrivoVia.DeviceIdentification;

using OfficeSuite.BrivoVia.Data;
using OfficeSuite.BrivoVia.Extensions;

using OfficeSuite.TagManager.Data.Xml;

using Prism.Commands;

using MiraLor.AppMode;
using MiraLor.Controls.Dialogs;
using MiraLor.Controls.Dialogs.DialogStepTransitions;
using MiraLor.Controls.Dialogs.TransitionArguments;
using MiraLor.Controls.Dialogs.Trial.TrialAvailability;
using MiraLor.Help;
using MiraLor.Utils;
using MiraLor.Utils.Analytics;
using MiraLor.WindowsStore;
using MiraLor.WindowsStore.GoPremiumUWP.GoPremiumUWPPrompt;

using Synchronizer.Localization.Resources;

using SynchronizerApp.DialogServices;
using SynchronizerApp.Dialogs.DialogParameters;
using SynchronizerApp.Services;
using SynchronizerApp.Upgrade.Wizards.Pages;
using SynchronizerApp.ViewModels;
using SynchronizerApp.Web;

namespace SynchronizerApp.Upgrade.ViewModels
{
    public class UwpDriveExtendPremiumWizardViewModel : WizardViewModel
    {
        private readonly ISynchronizerUrlBuilder urlBuilder;
        private readonly IBrivoViaService brivoViaService;
        private readonly MicrosoftStore store;
        private readonly UwpUpgrader upgrader;
        private readonly ILogger logger;
        private readonly HelpCenter helpCenter;
        private readonly IUpgradeService upgradeService;
        private readonly IApplicationMode appMode;
        private readonly IDialogService dialogService;
        private readonly WindowsStoreConnect windowsStoreConnect;
        private readonly IGA4Analytics ga4Analytics;
        private readonly ITrialAvailability trialAvailability;
        private readonly IDeviceIdService deviceIdService;
        /// <summary>
        /// Filled by OnWizardOpened and read by CreateStepViewModel. Which of them get a value
        /// depends on the parameter type, and the rest stay null.
        /// </summary>
        private TelreZoPlanInfo newPlanInfo;
        private TelreZoPlanInfo monthlyPlanInfo;
        private StoreProduct productToCancel;
        private StoreProduct productToExtend;
        private string originStoreId;
        private string originStoreName;
        private bool isBusy;
        private GA4UserFlowData userFlowData;

        public UwpDriveExtendPremiumWizardViewModel(IBrivoViaService brivoViaService,
            MicrosoftStore store,
            UwpUpgrader upgrader,
            ISynchronizerUrlBuilder urlBuilder,
            ILogger logger,
            HelpCenter helpCenter,
            IUpgradeService upgradeService,
            IApplicationMode appMode,
            IDialogService dialogService,
            WindowsStoreConnect windowsStoreConnect,
            IGA4Analytics ga4Analytics,
            ITrialAvailability trialAvailability,
            IDeviceIdService deviceIdService)
        {
            // Only urlBuilder and logger are null-checked, and the exception carries no parameter
            // name. The other services are stored exactly as passed.
            this.urlBuilder = urlBuilder ?? throw new ArgumentNullException();
            this.brivoViaService = brivoViaService;
            this.store = store;
            this.upgrader = upgrader;
            this.logger = logger ?? throw new ArgumentNullException();
            this.helpCenter = helpCenter;
            this.upgradeService = upgradeService;
            this.appMode = appMode;
            this.dialogService = dialogService;
            this.windowsStoreConnect = windowsStoreConnect;
            this.ga4Analytics = ga4Analytics;
            this.trialAvailability = trialAvailability;
            this.deviceIdService = deviceIdService;
        }

        /// <summary>
        /// Set through SetProperty so bindings see the change. It is true only while OnWizardOpened
        /// runs, because that method's finally block clears it.
        /// </summary>
        public bool IsBusy
        {
            get => isBusy;
            protected set => SetProperty(ref isBusy, value);
        }

        /// <summary>
        /// This method is async void, so no caller can await it or observe its failures. Every
        /// exception inside is caught below, including the ArgumentException for an unsupported
        /// parameter type; it is logged, shown as a generic error and followed by a call to Finish.
        /// </summary>
        public async void OnWizardOpened(IDialogParameters parameters)
        {
            try
            {
                IsBusy = true;

                // Only the second plan from GetPersonalPlans is used. Its yearly in-app is the
                // product to extend to, labelled ExpensiveYearly, with bin text built from the
                // OSS_Personal_Feature2 format. This lookup runs before the parameter type is
                // checked, so it also happens for parameters the switch rejects.
                var (_, budgetPlan) = upgradeService.GetPersonalPlans();
                var (succedcases, product, extendPlan) = await GetProductToExtendTo(budgetPlan.YearlyInApp, TelreZoPlan.ExpensiveYearly, DriveStrings.OSS_Personal_Feature2, budgetPlan.IsBestValue);

                // This is false when either the store product or the backend features came back
                // null. In that case no first step is initialized and only an info notification is
                // shown.
                if (succedcases)
                {

                    // Type patterns choose the flow. A null parameters value matches none of them
                    // and reaches default.
                    switch (parameters)
                    {
                        case UwpExtendPremiumParameters:
                        {
                            var extendPremiumParameters = parameters as UwpExtendPremiumParameters;
                            userFlowData = extendPremiumParameters.UserFlowData;

                            // Finds, by the target plan's tier, the currently purchased in-app
                            // that the extension replaces. The purchased product is fetched only
                            // to get its StoreId, which then loads the full store product kept as
                            // productToCancel.
                            if (windowsStoreConnect.TryGetInAppToCancel(extendPlan.Tier, out string basic5InApp))
                            {
                                var basic5Product = await store.GetPurchasedProductAsync(basic5InApp);
                                
                                newPlanInfo = extendPlan;
                                productToCancel = await store.GetStoreProductAsync(basic5Product.StoreId);
                                productToExtend = product;

                                // CreateStepViewModel reads newPlanInfo, productToExtend and
                                // productToCancel when it builds this step, which is why they are
                                // assigned first.
                                InitializeFirstStep("ExtendPremium.ExtendPlanPrompt");

                            }
                            else
                            {
                                dialogService.ShowInfoNotification(QuareFen.Localization.Resources.SharedStrings.OSS_FailedToFindWindowsStoreProduct, DriveStrings.OSS_MessageBoxTitle);
                            }
                            break;
                        }
                        // Moving over from a subscription bought in another store needs no store
                        // products. Only the origin store id and name are kept, for
                        // ExtendAnotherStorePlanViewModel.
                        case UwpExtendAnotherStorePremiumParamenters:
                            var extendAnotherStorePremiumParamenters = parameters as UwpExtendAnotherStorePremiumParamenters;

                            newPlanInfo = extendPlan;
                            originStoreId = extendAnotherStorePremiumParamenters.OriginStore;
                            originStoreName = extendAnotherStorePremiumParamenters.OriginStoreName;

                            InitializeFirstStep("ExtendPremium.ExtendAnotherStorePlanPrompt");

                            break;
                        case UwpExtendViaSimpleSellParameters:
                        {
                            var simpleSellParameters = parameters as UwpExtendViaSimpleSellParameters;
                            userFlowData = simpleSellParameters.UserFlowData;

                            (succedcases, product, var monthlyPlan) =
                                await GetProductToExtendTo(simpleSellParameters.MonthlyInApp, TelreZoPlan.ExpensiveMonthly, DriveStrings.OSS_Personal_Feature2, simpleSellParameters.IsBestValue);

                            // The second lookup resolves the monthly in-app named in the
                            // parameters. The yearly plan from the first lookup stays in
                            // newPlanInfo and the monthly one goes to monthlyPlanInfo;
                            // SimpleSellViewMode reads both. If the monthly lookup fails,
                            // monthlyPlan is null and is stored as null.
                            newPlanInfo = extendPlan;
                            monthlyPlanInfo = monthlyPlan;
                            InitializeFirstStep("SimpleSellPrompt");

                            break;
                        }
                        default:
                            throw new ArgumentException($"Not supported Extend Premium dialog parameters.");
                    }

                }
                else
                {
                    dialogService.ShowInfoNotification(QuareFen.Localization.Resources.SharedStrings.OSS_FailedToFindWindowsStoreProduct, DriveStrings.OSS_MessageBoxTitle);
                }
            }
            catch (Exception ex)
            {
                logger.LogError($"Extend Premium failed.", ex);
                dialogService.ShowErrorNotification(LocalizationMessages.GenericErrorMessage, LocalizationMessages.MessageTitle);
                Finish();
            }
            finally
            {
                // Runs after success, after a failed lookup and after an exception alike.
                IsBusy = false;
            }
        }

        /// <summary>
        /// Maps step ids to new view model instances. Each one receives this wizard as its first
        /// argument and null as its back step. An unknown id throws ArgumentException.
        /// </summary>
        protected override IWizardStep CreateStepViewModel(string stepId)
        {
            switch (stepId)
            {
                case "ExtendPremium.ExtendPlanPrompt":
                    return new ExtendPlanViewModel(this, null, brivoViaService, upgrader, store, newPlanInfo, productToExtend, productToCancel, logger, ga4Analytics, trialAvailability, userFlowData);
                case "UwpPurchaseSucceeded":
                    return new UwpDrivePurchaseSucceededViewModel(this, defaultNavigateBackStep: null);
                // Both failure ids share one view model.
                case "AssociateSubscriptionFailed":
                case "PurchaseAssociatedToAnotherUser":
                    return new UwpDriveAssociateSubscriptionFailedViewModel(this, defaultNavigateBackStep: null, logger, helpCenter);
                case "ExtendPremium.ExtendPlanFailed":
                    return new ExtendPlanFailedViewModel(this, defaultNavigateBackStep: null, brivoViaService, store, helpCenter, logger);
                case "ExtendPremium.ExtendAnotherStorePlanPrompt":
                    return new ExtendAnotherStorePlanViewModel(this, defaultNavigateBackStep: null, newPlanInfo, originStoreId, originStoreName);
                case "AnotherStoreExistingSubscription":
                    // The device id and current user are read each time this step is created, not
                    // cached in this class.
                    return new AnotherStoreSubscriptionViewModel(this, defaultNavigateBackStep: null,
                        brivoViaService.User, deviceIdService.GetDeviceId(), urlBuilder, helpCenter, logger);
                case "SimpleSellPrompt":
                    return new SimpleSellViewMode(this, defaultNavigateBackStep: null, upgrader, brivoViaService.User, newPlanInfo, monthlyPlanInfo, ga4Analytics, trialAvailability, userFlowData);
                default:
                    throw new ArgumentException("Not supported Step");
            }
        }

        /// <summary>
        /// Starts the backend features request and the store product request together and waits for
        /// both. If either one throws, the exception propagates to OnWizardOpened's catch. The
        /// method returns (true, product, plan) only when both results are non-null, and (false,
        /// null, null) otherwise.
        /// </summary>
        private async Task<(bool, StoreProduct, TelreZoPlanInfo)> GetProductToExtendTo(string inApp, TelreZoPlan plan, string restoreFilesFormat, bool isBestValue)
        {
            var inAppFeaturesTask = brivoViaService.Api.GetFeaturesInapp(inApp);
            var storeProductTask = store.GetSellableProductAsync(inApp);

            await Task.WhenAll(inAppFeaturesTask, storeProductTask);

            // Both tasks have already completed here, so these awaits only unwrap the results.
            var inAppFeatures = await inAppFeaturesTask;
            var product = await storeProductTask;

            if (inAppFeatures != null && product != null)
            {
                // The price used is the paid price, kept both as formatted text and as a parsed
                // double, even when the product reports a trial.
                var isTrial = product.IsTrial();
                var paidPrice = product.GetPaidPrice();
                var price = paidPrice.ParseDouble();

                var extendPlan = CreateTelreZoPlanInfo(plan, inAppFeatures, paidPrice.FormattedPrice, restoreFilesFormat, inApp, isBestValue, isTrial,
                   price);
                return (true, product, extendPlan);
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
            // The day count fills the restoreFilesFormat placeholder. For example, a purge period
            // of 30 days produces that format with 30 inserted.
            var daysKeptInBin = GetDaysKeptInBin(featuresResult.BinPurgePeriod);
            var binText = string.Format(restoreFilesFormat, daysKeptInBin);
            // The comparison is strictly greater, so a plan on the same storage tier as the
            // current purchase is not an upgrade.
            var isUpgrade = featuresResult.StorageTier > appMode.Purchase.StorageTier;

            return new TelreZoPlanInfo(id, inApp, formattedPrice, featuresResult.StorageTitle,
                binText, featuresResult.StorageSize, featuresResult.StorageTier, isUpgrade, featuresResult.UploadFileSizeLimit,
                isBestValue, isTrial, price);
        }

        /// <summary>
        /// binPurgePeriod is in milliseconds, and the cast truncates to whole days. For example,
        /// 2,592,000,000 ms gives 30, and 129,600,000 ms (1.5 days) gives 1.
        /// </summary>
        private int GetDaysKeptInBin(long binPurgePeriod)
        {
            return (int)TimeSpan.FromMilliseconds(binPurgePeriod).TotalDays;
        }
    }
}
