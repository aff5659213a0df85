/*
 * Drives the wizard step that lists intro-priced plan periods and starts the purchase for the one
 * the user picks. OnNavigatedTo reads the step arguments, builds PlanDetails and the PlanPeriods
 * list, and sends the step-shown analytics event. If any part of that fails, it reports to
 * telemetry and switches to the Error step. SelectPlanCommand changes SelectedPeriod.
 * UpgradeCommand either moves to the Upsell step when an upsell exists for the selected in-app, or
 * finishes the wizard and hands the plan to the upgrader. The isAutoClosed flag links Upgrade to
 * OnWizardClosing and decides whether closing the wizard offers a fallback.
 */
using Prism.Commands;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using QuareFen.Telemetry;
using MiraLor.Controls.Dialogs.DialogStepTransitions;
using MiraLor.Controls.Dialogs.OneStep.SelectPlan;
using MiraLor.Controls.Dialogs.OneStep.Upsell;
using MiraLor.Controls.Dialogs.Trial.TrialAvailability;
using MiraLor.Controls.Dialogs.TransitionArguments;
using MiraLor.BrivoVia.Upgrade;
using MiraLor.Utils;
using MiraLor.Utils.Analytics;
using MiraLor.WebServices;
using OfficeSuite.Localization;

namespace MiraLor.Controls.Dialogs.OneStep.LicenseDuration
{
    public class LicenseDurationViewModel : WizardStepViewModel
    {
        /// <summary>
        /// Screen name sent with both the shown and the clicked analytics events for this step.
        /// </summary>
        private const string ScreenName = "multi-year plans";

        private readonly IUpgrader upgrader;
        private readonly IGA4Analytics ga4Analytics;
        private readonly ITrialAvailability trialAvailability;
        private readonly ITelemetry telemetry;
        /// <summary>
        /// Upsell plans keyed by in-app identifier. It is null when the arguments carry none, and
        /// Upgrade checks for that before the lookup.
        /// </summary>
        private Dictionary<string, PlanData> upsells;
        /// <summary>
        /// Upgrade sets this just before Finish on the direct-purchase path, so OnWizardClosing
        /// then skips the close callback and the fallback offer.
        /// </summary>
        private bool isAutoClosed;
        private bool hasFallback;
        private string clickedBy;
        private GA4UserFlowData userFlowData;
        private Action<FallbackInfo> offerFallback;
        private Func<System.Threading.Tasks.Task> showFallbackDialog;
        private PlanPeriodData selectedPlan;
        /// <summary>
        /// Captured at construction and passed through SinceUtcNow with the click event.
        /// </summary>
        private DateTime timeOfCreationUtc;
        private FallbackInfo selectedFallbackInfo;

        private PlansInfo plansInfo;

        public LicenseDurationViewModel(
            IStepTransition stepTransition,
            string defaultNavigateBackStep,
            IUpgrader upgrader,
            IGA4Analytics ga4Analytics,
            ITrialAvailability trialAvailability,
            ITelemetry telemetry) : base(
            stepTransition,
            defaultNavigateBackStep)
        {
            timeOfCreationUtc = DateTime.UtcNow;

            UpgradeCommand = new DelegateCommand(this.Upgrade);
            SelectPlanCommand = new DelegateCommand<EventToCommandArgs>(this.SelectPlan);

            this.upgrader = upgrader;
            this.ga4Analytics = ga4Analytics;
            this.trialAvailability = trialAvailability;
            this.telemetry = telemetry;
        }

        public override string Id => "LicenseDuration";
        public IEnumerable<string> PlanDetails { get; private set; }
        /// <summary>
        /// Holds PlanPeriodData items in the order of the intro-price plans, with a
        /// SeparatorViewModel between each neighbouring pair.
        /// </summary>
        public List<object> PlanPeriods { get; private set; }
        public PlanPeriodData SelectedPeriod
        {
            get => this.selectedPlan;
            set
            {
                // Clearing the old item first keeps at most one period marked IsSelected through
                // this setter. Upgrade relies on this when it takes the first selected period.
                if (this.selectedPlan != null) this.selectedPlan.IsSelected = false;
                value.IsSelected = true;
                SetProperty(ref this.selectedPlan, value);
            }
        }
        public ICommand UpgradeCommand { get; }
        public ICommand SelectPlanCommand { get; }

        public override void OnNavigatedTo(string navigateFrom, ITransitionArguments transitionArguments)
        {
            // Other argument types are ignored and leave the step's state unchanged.
            if (transitionArguments is LicenseDurationArguments arguments)
            {
                this.clickedBy = arguments.ClickedBy;
                this.hasFallback = arguments.HasFallback;
                this.upsells = arguments.Upsells;
                this.userFlowData = arguments.UserFlowData;
                this.offerFallback = arguments.OfferFallback;
                this.showFallbackDialog = arguments.ShowFallbackDialog;
                this.selectedFallbackInfo = arguments.SelectedFallbackInfo;
                this.plansInfo = arguments.PlansInfo;

                // Everything that can throw is inside the try. First fails when no intro plan
                // matches the selected in-app. Building periods fails on an unknown period unit or
                // a missing period count.
                try
                {
                    var selected = arguments.IntroPricePlans
                        .First(p => p.InApp == arguments.SelectedPlanConfig.InApp)
                        .Plan.AdditionalInfo;
                    var planType = arguments.SelectedPlanConfig.Type;

                    PlanDetails = GetPlanDetails(planType, selected);
                    PlanPeriods = GetPlanPeriods(arguments.IntroPricePlans);
                    ga4Analytics.TrackPremiumShownStep2(
                        userFlowData, ScreenName, trialAvailability.IsTrialAvailable);
                }
                catch
                {
                    // Any exception lands here. PlanDetails may already be set if the failure came
                    // while building periods.
                    telemetry.SendMessage("In-app intro price configuration.", SeverityLevel.ERROR);
                    stepTransition.GoToState("Error", null);
                }
            }
        }
        
        public override void OnWizardClosing(Action<bool> shouldClose)
        {
            // Unless the direct-purchase path in Upgrade set isAutoClosed, shouldClose receives
            // hasFallback, and then a selected fallback, if any, is offered. Otherwise neither is
            // called.
            if (!isAutoClosed)
            {
                shouldClose(this.hasFallback);
                if (this.selectedFallbackInfo != null)
                {
                    this.offerFallback(this.selectedFallbackInfo);
                }
            }
        }

        private List<object> GetPlanPeriods(List<PlanData> introPricePlans)
        {
            var items = new List<object>();

            // Example: three plans give [P0, separator, P1, separator, P2]. The last plan gets no
            // trailing separator.
            for (var i = 0; i < introPricePlans.Count; i++)
            {
                var plan = introPricePlans[i];
                var period = new PlanPeriodData(
                    plan.InApp,
                    plan.Plan.AdditionalInfo.IntroPricePeriodUnit,
                    plan.Plan.AdditionalInfo.IntroPricePeriodCount.Value,
                    plan.Plan.GetMontlyDiscountedPrice(),
                    plan.Plan.Price.IntroPriceFormatted,
                    plan.HasTrial);

                items.Add(period);

                if (i != introPricePlans.Count - 1)
                {
                    items.Add(new SeparatorViewModel());
                }
            }

            var periods = items.OfType<PlanPeriodData>().ToList();
            // Defaults to the second period when there are two or more, otherwise to the only one.
            // An empty plan list selects nothing and returns an empty list.
            var selectedPeriod = periods.Count >= 2 ? periods[1] : periods.FirstOrDefault();

            if (selectedPeriod != null)
            {
                SelectedPeriod = selectedPeriod;
                // Only the default choice is highlighted. Later selections change IsSelected but
                // never IsHighlighted.
                this.selectedPlan.IsHighlighted = true;
            }

            return items;
        }

        private void SelectPlan(EventToCommandArgs args)
        {
            // Parameters that are not periods, such as separators, are ignored.
            if (args.CommandParameter is PlanPeriodData planPeriod)
            {
                SelectedPeriod = planPeriod;
            }
        }

        private void Upgrade()
        {
            IsBusy = true;
            // The click is tracked before branching, so it is recorded whether it leads to Upsell
            // or to the purchase.
            ga4Analytics.TrackPremiumClicked(userFlowData, ScreenName, false, timeOfCreationUtc.SinceUtcNow());

            var selectedPlan = PlanPeriods.OfType<PlanPeriodData>().First(p => p.IsSelected);

            // An upsell for the chosen in-app diverts to the Upsell step instead of purchasing
            // here. The price per month, fallback callback and plansInfo are passed along.
            if (upsells != null && upsells.TryGetValue(selectedPlan.InApp, out var upsellPlan))
            {
                var upsellArgs = new UpsellArguments(
                    selectedPlan.InApp,
                    selectedPlan.PricePerMonth,
                    upsellPlan,
                    clickedBy,
                    userFlowData,
                    showFallbackDialog,
                    this.plansInfo);

                stepTransition.GoToState("Upsell", upsellArgs);
            }
            else
            {
                isAutoClosed = true;
                // The wizard is finished before the purchase starts. The plan is then looked up in
                // plansInfo by its in-app key.
                stepTransition.Finish();
                // Failures in the lookup or the upgrade call are caught and ignored, so IsBusy is
                // still cleared below.
                try
                {
                    var selectedInfo = plansInfo.Plans.First(p => p.Key == selectedPlan.InApp).Value;
                    var product = selectedInfo.AdditionalInfo.PurchaseProduct;
                    var cartPlan = new CartRedirectParams(
                        product,
                        selectedInfo.BillingPeriod,
                        selectedInfo.TrialPeriod,
                        plansInfo.Currency.Code,
                        selectedInfo.Price.Sell,
                        selectedInfo.AdditionalInfo.StorageInBytes,
                        selectedInfo.AdditionalInfo.DevicesMobile > 0);

                    upgrader.Upgrade(clickedBy, selectedPlan.InApp, string.Empty, userFlowData, cartPlan, showFallbackDialog);
                }
                catch { }
            }

            IsBusy = false;
        }

        private IEnumerable<string> GetPlanDetails(string planType, AdditionalInfo additionalInfo)
        {
            List<string> planDetails = null;

            // Plan types other than "Ultimate" and "Premium" fall through and return null, which
            // leaves PlanDetails null.
            if (planType == "Ultimate")
            {
                planDetails = new List<string>
                {
                    additionalInfo.PurchaseProduct,
                    LocalizersRegistry.Localize("LicenseDurationUltimateFeatures"),
                    LocalizersRegistry.Localize("LicenseDurationPdfExtraLabel"),
                    string.Format(LocalizersRegistry.Localize("LicenseDurationGenericPlanStorage"), additionalInfo.StorageInBytes.ToKBytesString()),
                    LocalizersRegistry.Localize("LicenseDurationUltimatePlanConvert"),
                };
            }
            else if (planType == "Premium")
            {
                planDetails = new List<string>
                {
                    string.Format(LocalizersRegistry.Localize("LicenseDurationPremiumPlanOverview"), additionalInfo.PurchaseProduct),
                    LocalizersRegistry.Localize("LicenseDurationPremiumPlanCustomerSupport"),
                    LocalizersRegistry.Localize("LicenseDurationPdfReaderLabel"),
                    string.Format(LocalizersRegistry.Localize("LicenseDurationGenericPlanStorage"), additionalInfo.StorageInBytes.ToKBytesString()),
                };
            }

            return planDetails;
        }
    }
}
