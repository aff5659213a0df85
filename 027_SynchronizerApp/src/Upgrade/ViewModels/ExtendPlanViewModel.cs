/*
 * Works out how many days of a new plan the user gets for what is left of the current
 * subscription, then runs the extend flow. OnNavigatedTo reads the owned SKU of the product to
 * cancel and a non-trial SKU of the product to extend. It derives durations, remaining days and
 * prices from them and passes these to DaysToExtendCalculator. ExtendPlan relies on the
 * DaysToExtendInfo and RemainingMoney set there, so navigation must come before the command runs.
 * ExtendPlan checks eligibility with the service, buys through the upgrader, asks the server to
 * extend with a customer purchase ID, and picks the next dialog state from those outcomes.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using QuareFen.Core.Contracts.Interfaces;
using QuareFen.BrivoVia;
using MiraLor.Controls.Dialogs;
using MiraLor.Controls.Dialogs.DialogStepTransitions;
using MiraLor.Controls.Dialogs.TransitionArguments;
using MiraLor.Controls.Dialogs.Trial.TrialAvailability;
using MiraLor.Utils;
using MiraLor.Utils.Analytics;
using MiraLor.Utils.ExtendPremium;
using MiraLor.WindowsStore;
using MiraLor.WindowsStore.GoPremiumUWP.GoPremiumUWPPrompt;
using Prism.Commands;
using Synchronizer.Localization.Resources;
using SynchronizerApp.Upgrade.TransitionArgs;
using Windows.Services.Store;
using OfficeSuite.BrivoVia.Contracts;
using OfficeSuite.BrivoVia.Data;
using OfficeSuite.BrivoVia.Data.InApps;

namespace SynchronizerApp.Upgrade.ViewModels
{
    public class ExtendPlanViewModel : ExtendPlanBaseViewModel
    {
        private readonly IBrivoViaService brivoViaService;
        private readonly UwpUpgrader upgrader;
        private readonly MicrosoftStore store;
        private readonly StoreProduct productToExtend;
        private readonly StoreProduct productToCancel;
        private readonly IGA4Analytics ga4Analytics;
        private readonly ITrialAvailability trialAvailability;
        private readonly ILogger logger;
        private readonly DelegateCommand extendPlanCommand;
        private GA4UserFlowData userFlowData;

        public ExtendPlanViewModel(IStepTransition stepTransition, string defaultNavigateBackStep,
            IBrivoViaService brivoViaService, UwpUpgrader upgrader, MicrosoftStore store,
            TelreZoPlanInfo newPlanInfo, StoreProduct productToExtend, StoreProduct productToCancel,
            ILogger logger, IGA4Analytics ga4Analytics, ITrialAvailability trialAvailability, GA4UserFlowData userFlowData)
            : base(
                stepTransition, defaultNavigateBackStep, newPlanInfo)
        {
            this.brivoViaService = brivoViaService;
            this.upgrader = upgrader;
            this.store = store;
            this.productToExtend = productToExtend;
            this.productToCancel = productToCancel;
            this.ga4Analytics = ga4Analytics;
            this.trialAvailability = trialAvailability;
            this.logger = logger;
            // The command can run only while not busy; ObservesProperty raises CanExecuteChanged
            // whenever IsBusy changes, so the command is disabled for the whole of ExtendPlan.
            extendPlanCommand = new DelegateCommand(ExtendPlan, () => !IsBusy);
            extendPlanCommand.ObservesProperty(() => IsBusy);
            this.userFlowData = userFlowData;
        }

        public DaysToExtendInfo DaysToExtendInfo { get; private set; }
        public string RemainingMoney { get; private set; }
        public override string Id { get; } = "ExtendPremium.ExtendPlanPrompt";
        public override ICommand ExtendPlanCommand => extendPlanCommand;
        public override bool HasRemainingDays { get; } = true;

        public override void OnNavigatedTo(string navigateFrom)
        {
            // First throws if no SKU of the cancelled product is in the user's collection, or if
            // every SKU of the new product has a trial; the non-trial SKU supplies the regular
            // billing period and price rather than trial terms.
            var currentSku = productToCancel.Skus.First(sku => sku.IsInUserCollection);
            var nonTrialSku = productToExtend.Skus.First(sku => !sku.HasTrial());

            var currentPlanDuration = GetSubscripionDuration(currentSku.CollectionData);
            var remainingDays = GetRemainingDays(currentSku.CollectionData);
            var newPlanDuration = GetSubscripionDuration(nonTrialSku.SubscriptionInfo);
            // A current trial is priced at zero, so the remaining trial days carry no money into
            // the calculation.
            var currentPlanPrice = currentSku.CollectionData.IsTrial ? 0 : GetPrice(productToCancel.Price);
            var otherPlanPrice = GetPrice(nonTrialSku.Price);
            var daysToExtendInfoCalculator = new DaysToExtendCalculator();
            DaysToExtendInfo = daysToExtendInfoCalculator.Calculate(newPlanDuration, otherPlanPrice, currentPlanDuration,
                currentPlanPrice, remainingDays);
            // RemainingMoney is formatted in the current product's currency, since that is the
            // plan the leftover value comes from.
            var priceFormater = new PriceFormater(productToCancel.Price.CurrencyCode);
            RemainingMoney = priceFormater.FormatDouble(DaysToExtendInfo.RemainingMoney);
        }
        
        /// <summary>
        /// Gets an access token for the purchase-key resource from the service API, then has the
        /// store exchange it for the customer purchase ID that both subscription infos in
        /// ExtendPlan carry.
        /// </summary>
        public async Task<string> GetCustomerPurchaseStoreId()
        {
            var purchaseToken = new AzureTokenPayload
            {
                Resource = "https://onestore.microsoft.com/b2b/keys/create/purchase"
            };
            var azureAdToken = await brivoViaService.Api.GetAzureAdAccessToken(purchaseToken, CancellationToken.None);
            return await store.GetCustomerPurchaseStoreId(azureAdToken);
        }

        private async void ExtendPlan()
        {
            // IsBusy is set before the first await and stays true across all of them; it is
            // cleared only just before the state transition.
            IsBusy = true;
            ITransitionArguments transitionArgs = null;
            string nextState;
            var user = brivoViaService.User;
            var inAppStatuses = await brivoViaService.Api.CanOfferPricingPlans(user.Account, user.Token,
                new[] { productToExtend.InAppOfferToken }, CancellationToken.None);
            // The status is read back with the same offer token that was the only one sent in the
            // request.
            var inAppToExtendStatus = inAppStatuses[productToExtend.InAppOfferToken];
            if (IsUpgradeableTo(inAppToExtendStatus, productToExtend.InAppOfferToken,
                    productToCancel.InAppOfferToken))
            {
                var upgradeResult =
                    await upgrader.Extend(PlanInfo.InApp,
                    "ExtendPremiumDialog");
                // Any store status other than Succeeded, such as a cancelled purchase, goes
                // straight to "Finish" without calling the server.
                if (upgradeResult.StorePurchaseStatus == StorePurchaseStatus.Succeeded)
                {
                    // The purchase is tracked as a success before the server-side extension is
                    // tried, so the event is recorded even if the extension later fails.
                    ga4Analytics.TrackPurchaseSuccess(upgradeResult, PlanInfo.InApp,
                        trialAvailability.IsTrialAvailable, userFlowData);
                    var isExtendSuccess = false;
                    // Failures in getting the purchase ID or in the extend call are logged and
                    // treated the same as a result with Success false.
                    try
                    {
                        var customerPurchaseStoreId = await GetCustomerPurchaseStoreId();
                        var currentSubscriptionSkuInfo = new MicrosoftStoreSubscriptionInfo(
                            productToCancel.StoreId,
                            productToCancel.InAppOfferToken,
                            customerPurchaseStoreId);
                        var newSubscriptionSkuInfo = new MicrosoftStoreSubscriptionInfo(
                            productToExtend.StoreId,
                            productToExtend.InAppOfferToken,
                            customerPurchaseStoreId);
                        // The days sent are the ones computed in OnNavigatedTo, so the server
                        // credits exactly what the prompt showed.
                        var result = await brivoViaService.Api.ExtendMicrosoftSubscription(
                            user.Account, user.Token,
                            currentSubscriptionSkuInfo,
                            newSubscriptionSkuInfo,
                            DaysToExtendInfo.Days, CancellationToken.None);
                        
                        isExtendSuccess = result.Success;
                    }

                    catch (Exception ex)
                    {
                        isExtendSuccess = false;
                        logger.LogInfo(
                            $"Failed to extend premium from '{productToCancel?.InAppOfferToken}' to '{PlanInfo?.InApp}'.", ex);
                    }

                    // Extended and payment associated leads to success. Not extended leads to
                    // ExtendPlanFailed, carrying both products, the days and the money for the
                    // failure step. Extended but not associated leads to
                    // AssociateSubscriptionFailed.
                    if (IsPurchaseAssociated(upgradeResult) && isExtendSuccess)
                    {
                        nextState = "UwpPurchaseSucceeded";
                        transitionArgs = new ProfileContext(brivoViaService.User.CurrentAlias);
                    }
                    else if (!isExtendSuccess)
                    {
                        nextState = "ExtendPremium.ExtendPlanFailed";
                        transitionArgs = new ExtendPremiumFailedTransitionArgs(
                            productToCancel.StoreId,
                            productToCancel.InAppOfferToken,
                            productToExtend.StoreId,
                            productToExtend.InAppOfferToken,
                            DaysToExtendInfo.Days,
                            RemainingMoney);
                    }
                    else
                    {
                        nextState = "AssociateSubscriptionFailed";
                        transitionArgs = new ProfileContext(brivoViaService.User.CurrentAlias);
                    }
                }
                else
                {
                    nextState = "Finish";
                }
                upgradeResult = null;
            }
            else
            {
                // Reached when the status is not "upgrade" or no Windows-Store subscription
                // matches. The cancelled product's subscription supplies the origin shown to the
                // user, and First throws if none matches.
                var inAppProvider = inAppToExtendStatus.Subscriptions.First(s => s.InAppItemId == productToCancel.InAppOfferToken);
                transitionArgs = new AnotherExistingSubscriptionArgs(inAppProvider.Origin, inAppProvider.OriginName);
                nextState = "AnotherStoreExistingSubscription";
            }

            IsBusy = false;
            stepTransition.GoToState(nextState, transitionArgs);
        }

        /// <summary>
        /// The formatted base price is parsed with the currency's rules; an unparseable price
        /// throws and stops OnNavigatedTo.
        /// </summary>
        private double GetPrice(StorePrice storePrice)
        {
            var priceFormater = new PriceFormater(storePrice.CurrencyCode);
            if (priceFormater.TryParse(storePrice.FormattedBasePrice, out var result))
                return result;
            throw new Exception("Could not parse price.");
        }

        /// <summary>
        /// The current plan's length is the whole number of days between the start and end dates of
        /// the owned subscription.
        /// </summary>
        private int GetSubscripionDuration(StoreCollectionData collectionData)
        {
            return GetDays(collectionData.EndDate - collectionData.StartDate);
        }

        /// <summary>
        /// The billing period is added to today's UTC date, so months and years follow the
        /// calendar. One month counted from 1 February in a non-leap year gives 28 days, and from 1
        /// March gives 31. Two weeks gives 14 days, and any other unit throws.
        /// </summary>
        private int GetSubscripionDuration(StoreSubscriptionInfo subscriptionInfo)
        {
            var now = DateTime.UtcNow.Date;
            var end = subscriptionInfo.BillingPeriodUnit switch
            {
                StoreDurationUnit.Year => now.AddYears((int)subscriptionInfo.BillingPeriod),
                StoreDurationUnit.Month => now.AddMonths((int)subscriptionInfo.BillingPeriod),
                StoreDurationUnit.Week => now.AddDays((int)(subscriptionInfo.BillingPeriod * 7)),
                StoreDurationUnit.Day => now.AddDays((int)(subscriptionInfo.BillingPeriod)),
                _ => throw new ArgumentException($"Not Supported BillingPeriod Unit '{subscriptionInfo.BillingPeriodUnit}'")
            };
            var subscriptionDays = end - now;
            return GetDays(subscriptionDays);
        }

        /// <summary>
        /// Counts from the current UTC time to the end date; the result is negative once the end
        /// date has passed.
        /// </summary>
        private int GetRemainingDays(StoreCollectionData collectionData)
        {
            return GetDays(collectionData.EndDate.UtcDateTime - DateTime.UtcNow);
        }

        /// <summary>
        /// Rounds to the nearest whole day with halves away from zero: 2.5 gives 3, -2.5 gives -3,
        /// and 2.4 gives 2.
        /// </summary>
        private int GetDays(TimeSpan timeSpan)
        {
            return (int)Math.Round(timeSpan.TotalDays, MidpointRounding.AwayFromZero);
        }

        /// <summary>
        /// The purchase counts as associated only when the save status equals "ok"; a null anywhere
        /// along the chain makes the comparison false.
        /// </summary>
        private bool IsPurchaseAssociated(UwpUpgradeResult upgradeResult)
        {
            return upgradeResult.PaymentData?.SavePaymentResult?.Status == "ok";
        }

        /// <summary>
        /// True only when the service says "upgrade" and lists a Windows-Store subscription for the
        /// product being cancelled; any exception is logged and answered with false.
        /// </summary>
        private bool IsUpgradeableTo(InAppStatus inAppToExtendStatus, string inApp, string inAppToCancelId)
        {
            try
            {
                var inAppsAvailableForUpgrade = inAppToExtendStatus.Status == "upgrade" && inAppToExtendStatus.Subscriptions.Any(s =>
                        s.Origin == "Windows-Store" && s.InAppItemId == inAppToCancelId);
                return inAppsAvailableForUpgrade;
            }
            catch (Exception ex)
            {
                logger.LogError($"Could not determine whether '{inAppToCancelId}' is upgradeable to '{inApp}'. Exception: '{ex}'");
                return false;
            }
        }
    }
}
