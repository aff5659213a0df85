/*
 * Supplies consumable packs from the Microsoft Store and buys the selected one directly through an
 * upgrader, without a web cart. Product titles and formatted prices come from the store listing. A
 * successful purchase is tracked, announced to other processes, recorded as the wizard result and
 * followed by the success step. Any other outcome just closes the wizard.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using QuareFen.Telemetry;
using QuareFen.Windows.Threading;
using MiraLor.Controls.Dialogs.Consumables;
using MiraLor.Controls.Dialogs.TransitionArguments;
using MiraLor.DialogServices;
using MiraLor.DialogServices.Results;
using MiraLor.BrivoVia;
using QuareFen.BrivoVia;
using MiraLor.BrivoVia.Upgrade;
using MiraLor.Utils;
using MiraLor.Utils.Analytics;
using MiraLor.WindowsStore;
using MiraLor.WindowsStore.GoPremiumUWP.GoPremiumUWPPrompt;

namespace MiraLor.Controls.Dialogs.Consumables
{
    public class BuyConsumablesFromMicrosoftStoreViewModel : BuyConsumablesViewModelBase
    {
        private readonly IMicrosoftStore store;
        private readonly UwpUpgrader upgrader;
        private readonly ICrossProcessDataBroadcaster crossProcessDataBroadcaster;

        public BuyConsumablesFromMicrosoftStoreViewModel(IStepTransition stepTransition, string defaultNavigateBackStep, ConsumableID consumableID, IBrivoViaService brivoViaService, Uri loadingAnimationUri, IGA4Analytics ga4Analytics, ITelemetry telemetry, IMicrosoftStore store, UwpUpgrader upgrader, ICrossProcessDataBroadcaster crossProcessDataBroadcaster)
            : base(stepTransition, defaultNavigateBackStep, consumableID, brivoViaService, loadingAnimationUri, ga4Analytics, telemetry)
        {
            this.store = store;
            this.upgrader = upgrader;
            // Only this dependency is null-checked here, so a missing broadcaster fails at
            // construction rather than after a successful purchase.
            this.crossProcessDataBroadcaster = crossProcessDataBroadcaster ?? throw new ArgumentNullException(nameof(crossProcessDataBroadcaster));
        }

        protected override async Task<IEnumerable<ConsumableData>> GetConsumablesData(HashSet<string> consumableInApps)
        {
            // Each returned product's offer token becomes the in-app id; the base class looks that
            // id up in its config map, so it must equal one of the requested in-apps.
            IEnumerable<Windows.Services.Store.StoreProduct> consumablesStoreProducts = await store.GetSellableConsumablesAsync(consumableInApps);
            List<ConsumableData> consumablesData = new List<ConsumableData>();
            foreach (Windows.Services.Store.StoreProduct consumableStoreProduct in consumablesStoreProducts)
            {
                // The price is kept as the store's formatted string, not as a number.
                string consumablePriceFormatted = consumableStoreProduct.GetPaidPrice().FormattedPrice;
                ConsumableData consumableData = new ConsumableData(consumableStoreProduct.InAppOfferToken, consumableStoreProduct.Title, consumablePriceFormatted);
                consumablesData.Add(consumableData);
            }
            return consumablesData;
        }

        protected override async void BuyConsumables()
        {
            // Setting IsBusy disables BuyTokensCommand through its observed property, which blocks
            // a second purchase while this one is pending.
            IsBusy = true;
            ga4Analytics.TrackPremiumClicked(userFlowData, ConsumableID.AnalyticsScreenName, "add-on", timeOfCreationUtc.SinceUtcNow());
            MiraLor.BrivoVia.Upgrade.ConsumablePurchaseResult purchaseResult = await upgrader.BuyConsumable(clickedBy, SelectedConsumable.InApp);
            if (purchaseResult.IsPurchaseSuccessful)
            {
                ga4Analytics.TrackPurchaseSuccess("upgrade", string.Empty,
                    purchaseResult.PurchaseProduct, SelectedConsumable.InApp, purchaseResult.BillingPeriod, purchaseResult.TrialPeriod, purchaseResult.CurrencyCode, purchaseResult.Price, 1, userFlowData, "direct purchase", purchaseResult.IsSubscription, purchaseResult.HasTrial);
                BuyConsumablesSuccessArguments successDialogTransitionArguments = new BuyConsumablesSuccessArguments(SelectedConsumable.Title, SelectedConsumable.Units);
                // ToCrossProcessEventType throws ArgumentException for any BrivoViaId other than
                // "torlatix" or "text_ai".
                crossProcessDataBroadcaster.Send(ConsumableID.ToCrossProcessEventType(), true);
                // The purchase result is recorded before the transition to "Success", which
                // receives the pack title and unit count.
                stepTransition.SetResult(new MiraLor.DialogServices.Results.ConsumablePurchaseResult(true));
                stepTransition.GoToState("Success", successDialogTransitionArguments);
            }
            else
            {
                // Do nothing, but finish wizard.
                stepTransition.Finish();
            }

            // Reached after either branch and re-enables the buy command.
            IsBusy = false;
        }
    }
}
