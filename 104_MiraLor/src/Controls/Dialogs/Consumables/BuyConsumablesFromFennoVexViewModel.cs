/*
 * Supplies consumable packs from a checkout service's plan data and, on purchase, hands the chosen
 * pack to the wizard's checkout step. Loading builds two results at once: the display data
 * returned to the base class, and a private map from in-app id to cart parameters. Buying later
 * looks up the selected in-app in that map, so it depends on loading having already run for the
 * same in-apps.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using QuareFen.Logging;
using QuareFen.Telemetry;
using MiraLor.Cloud;
using MiraLor.Controls.Dialogs;
using MiraLor.Controls.Dialogs.MultiplePlans;
using MiraLor.Controls.Dialogs.TransitionArguments;
using MiraLor.DialogServices;
using MiraLor.DialogServices.Results;
using MiraLor.BrivoVia;
using QuareFen.BrivoVia;
using MiraLor.BrivoVia.Upgrade;
using MiraLor.Utils;
using MiraLor.Utils.Analytics;
using MiraLor.WebServices;
using OfficeSuite.BrivoVia.Contracts;
using OfficeSuite.BrivoVia.Data;
using OfficeSuite.TagManager.Consumables;
using Plan = MiraLor.WebServices.Plan;

namespace MiraLor.Controls.Dialogs.Consumables
{
    public class BuyConsumablesFromFennoVexViewModel : BuyConsumablesViewModelBase
    {
        private readonly ICheckoutService checkoutService;

        /// <summary>
        /// Filled only by GetConsumablesData and read by BuyConsumables; keys are in-app ids, and
        /// Add throws if the same id is loaded a second time.
        /// </summary>
        private Dictionary<string, CartParams> inAppToCartParamsMapping;

        public BuyConsumablesFromFennoVexViewModel(IStepTransition stepTransition, string defaultNavigateBackStep, ConsumableID consumableID, IBrivoViaService brivoViaService, Uri loadingAnimationUri, IGA4Analytics ga4Analytics, ITelemetry telemetry, ICheckoutService checkoutService)
            : base(stepTransition, defaultNavigateBackStep, consumableID, brivoViaService, loadingAnimationUri, ga4Analytics, telemetry)
        {
            this.checkoutService = checkoutService;
            inAppToCartParamsMapping = new Dictionary<string, CartParams>();
        }

        protected override async Task<IEnumerable<ConsumableData>> GetConsumablesData(HashSet<string> consumableInApps)
        {
            PlansInfo plansInfo = await checkoutService.GetPlansInfo(consumableInApps);
            List<ConsumableData> consumablesData = new List<ConsumableData>();
            foreach (string consumableInApp in consumableInApps)
            {
                // In-apps for which the service returns no plan are skipped, so the base class can
                // get fewer entries than it requested.
                if (plansInfo.Plans.TryGetValue(consumableInApp, out Plan plan))
                {
                    string title = plan.AdditionalInfo.GetConsumableTitle();
                    // The displayed price is the plan's full price, while the cart parameters
                    // built below carry the sell price.
                    ConsumableData consumableData = new ConsumableData(consumableInApp, title, plan.Price.FullPrice);
                    consumablesData.Add(consumableData);
                    CartRedirectParams cartRedirectParams = new CartRedirectParams(plan.AdditionalInfo.PurchaseProduct, plan.BillingPeriod, plan.TrialPeriod,
                        plansInfo.Currency.Code, plan.Price.Sell, plan.AdditionalInfo.StorageInBytes, plan.AdditionalInfo.DevicesMobile > 0);
                    // clickedBy is already set at this point because the base class assigns it
                    // before calling InitConsumables.
                    inAppToCartParamsMapping.Add(consumableInApp, new CartParams(clickedBy, string.Empty, false, consumableInApp, "upgrade",
                        cartRedirectParams, true, true));
                }
            }
            return consumablesData;
        }

        protected override void BuyConsumables()
        {
            ga4Analytics.TrackPremiumClicked(userFlowData, ConsumableID.AnalyticsScreenName, "add-on", timeOfCreationUtc.SinceUtcNow());
            try
            {
                // First throws when the selected in-app has no entry; the catch below then ends
                // the wizard instead of opening checkout.
                CartParams cartParams = inAppToCartParamsMapping.First(inAppToCart => inAppToCart.Key == SelectedConsumable.InApp).Value;
                ConsumableCartArguments consumableDialogParams = new ConsumableCartArguments(
                    clickedBy, 
                    userFlowData,
                    SelectedConsumable.InApp,
                    SelectedConsumable.Title,
                    SelectedConsumable.Units,
                    cartParams);
                // "Checkout" matches the Id of ConsumablesCheckoutViewModel, which expects these
                // ConsumableCartArguments.
                stepTransition.GoToState("Checkout", consumableDialogParams);
            }
            catch
            {
                stepTransition.Finish();
            }
        }
    }
}
