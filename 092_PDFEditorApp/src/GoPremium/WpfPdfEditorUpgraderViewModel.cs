/*
 * Routes premium purchase requests either to the upgrade-offer dialogs or to the cart. The
 * go-premium command shows the upgrade-to-ultimate dialog when the application mode allows a
 * subscription upgrade, and the multiple-plans dialog otherwise. The Upgrade, Extend and BuyAddOn
 * overloads narrow down to one Upgrade, which builds cart parameters and hands them to the cart
 * upgrade. When the trial flag is not passed in, it is read from the trial-availability map. The
 * clicked-by label gets a prefix while a long-term free-user promo is active.
 */
using MiraLor.AppMode;
using MiraLor.Controls.Dialogs.Trial.TrialAvailability;
using MiraLor.DialogServices;
using MiraLor.BrivoVia.Upgrade;
using MiraLor.Utils.Analytics;
using PDFEditor.Apps.Common.Utils;
using PDFEditorApp.Dialogs;
using PDFEditorApp.InApps;
using Prism.Commands;
using Prism.Mvvm;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;

namespace PDFEditorApp.GoPremium
{
    class WpfPdfEditorUpgraderViewModel : BindableBase, IPdfExtraUpgrader, IUpgrader
    {
        private readonly ITrialAvailability trialAvailability;
        private readonly IPromoAvailability promoAvailability;
        private readonly PdfEditorDialogService dialogService;
        private readonly ApplicationMode applicationMode;
        private readonly CartUpgrade cartUpgrade;

        public WpfPdfEditorUpgraderViewModel(ITrialAvailability trialAvailability,
            IPromoAvailability promoAvailability,
            PdfEditorDialogService dialogService,
            ApplicationMode applicationMode,
            CartUpgrade cartUpgrade)
        {
            this.trialAvailability = trialAvailability;
            this.promoAvailability = promoAvailability;
            this.dialogService = dialogService;
            this.applicationMode = applicationMode;
            this.cartUpgrade = cartUpgrade;
            GoPremiumCommand = new DelegateCommand<TriggeredBySource?>(ShowUpgradeOfferDialog);
        }

        public ICommand GoPremiumCommand { get; }

        private void ShowUpgradeOfferDialog(TriggeredBySource? triggeredBySource)
        {
            // A null source becomes the enum's default value, which is then used both as the
            // clicked-by text and in the analytics data.
            var triggeredBy = triggeredBySource.GetValueOrDefault();

            if (applicationMode.CanUpgradeSubscription)
            {
                dialogService.ShowUpgradePremiumToUltimateDialog(triggeredBy.ToString(),
                    new GA4UserFlowData("no hint", triggeredBy));
                return;
            }

            ((CommonDialogService)dialogService).ShowWpfMultiplePlansDialog(triggeredBy.ToString(),
                new GA4UserFlowData("Comparison table", triggeredBy));
        }

        public Task UpgradeSubscription(string clickedBy, GA4UserFlowData userFlowData)
        {
            // Uses only the first upgradable subscription and its first plan id; First throws
            // InvalidOperationException if either sequence is empty.
            var subscriptionIdToPlanIds = applicationMode.UpgradableSubscriptionIds.First();
            var subscriptionId = subscriptionIdToPlanIds.Key;
            var planId = subscriptionIdToPlanIds.Value.First();

            var cartParams = new CartParams(clickedBy, null, false, subscriptionId, "upgrade_plan", false, true, planId);
            return cartUpgrade.Upgrade(cartParams, userFlowData);
        }

        public Task Upgrade(string clickedBy,
            string inApp,
            bool isTrialAvailable,
            string discountCode,
            GA4UserFlowData userFlowData,
            CartRedirectParams cartRedirectParams)
        {
            // With a trial available the source is left empty; otherwise it is marked as an
            // upgrade.
            var source = isTrialAvailable ? string.Empty : "upgrade";
            var cartParams = new CartParams(GetClickedBy(clickedBy), discountCode, isTrialAvailable, inApp,
                source, cartRedirectParams, false, true);

            return cartUpgrade.Upgrade(cartParams, userFlowData);
        }

        public Task Upgrade(string clickedBy,
            string inApp,
            string discountCode,
            GA4UserFlowData userFlowData,
            CartRedirectParams cartRedirectParams,
            System.Func<Task> closeAction = null)
        {
            // An in-app missing from the map leaves isTrialAvailable false, so the cart is opened
            // as a plain upgrade with the upgrade source.
            trialAvailability.TrialAvailabilities.TryGetValue(inApp, out var isTrialAvailable);
            return Upgrade(clickedBy, inApp, isTrialAvailable, discountCode, userFlowData, cartRedirectParams);
        }

        public Task Extend(string clickedBy,
            string inApp,
            GA4UserFlowData userFlowData,
            CartRedirectParams cartRedirectParams)
        {
            // Extending is treated as an upgrade with an empty discount code.
            return Upgrade(clickedBy, inApp, string.Empty, userFlowData,
                cartRedirectParams);
        }

        public Task Upgrade(string clickedBy,
            string inApp,
            string discountCode,
            GA4UserFlowData userFlowData,
            CartRedirectParams cartRedirectParams)
        {
            return Upgrade(clickedBy, inApp, discountCode, userFlowData, cartRedirectParams, null);
        }

        /// <summary>
        /// Without an in-app to extend, the user is offered the plans, as by the go-premium command.
        /// </summary>
        public Task Extend(string clickedBy, GA4UserFlowData userFlowData)
        {
            return ShowPremiumOffers(false, clickedBy, userFlowData);
        }

        public Task BuyAddOn(string clickedBy, string inApp, GA4UserFlowData userFlowData)
        {
            // Same as Extend but with no cart redirect parameters.
            return Upgrade(clickedBy, inApp, string.Empty, userFlowData, null);
        }

        public Task ShowPremiumOffers(bool isAutoPrompted, string clickedBy, GA4UserFlowData userFlowData)
        {
            // This and the command's fallback branch both cast the dialog service to
            // CommonDialogService, which throws InvalidCastException if the injected service is
            // not of that type.
            return ((CommonDialogService)dialogService).ShowWpfMultiplePlansDialog(clickedBy, userFlowData);
        }

        private string GetClickedBy(string clickedBy)
        {
            if (promoAvailability.LongTermFreeUserPromoState != LongTermFreeUserPromoState.noPromo)
            {
                // Joins ltf_offer, the promo state's numeric value, an underscore and the original
                // label; for example, a state with value 2 and the label menu give
                // ltf_offer2_menu.
                return $"{"ltf_offer"}{(int)promoAvailability.LongTermFreeUserPromoState}_{clickedBy}";
            }

            return clickedBy;
        }
    }
}
