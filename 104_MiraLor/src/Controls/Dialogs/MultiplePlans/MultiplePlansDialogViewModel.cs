/*
 * View model for a paywall dialog that lists purchasable plans in a primary list and an optional
 * alternative list, and tracks a selected plan in each. OnDialogOpened reads the dialog
 * parameters, records analytics, and starts InitPlans without awaiting it. InitPlans fetches
 * prices for every configured plan id in one call, builds both lists, preselects a plan in each,
 * and computes the yearly-savings and tab labels. Plans and SelectedPlan are recomputed from
 * UsePrimaryPlans on every read, so code that changes the lists or the selection must raise change
 * notifications for both. The upgrade, sign-in, activate and close commands all request that the
 * dialog close first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using QuareFen.Constants.Monetization;
using QuareFen.Core.Contracts.Interfaces;
using QuareFen.Framework.Wpf.DialogService;
using QuareFen.Localization.Resources;
using QuareFen.Telemetry;
using MiraLor;
using MiraLor.AppMode;
using MiraLor.Controls.Dialogs.Trial.TrialAvailability;
using MiraLor.Dialogs.ViewModels;
using MiraLor.DialogServices;
using MiraLor.DialogServices.Parameters;
using MiraLor.BrivoVia.Upgrade;
using MiraLor.TagManager.Providers.MonetizationPlans;
using MiraLor.Utils;
using MiraLor.Utils.Analytics;
using MiraLor.WebServices;
using OfficeSuite.TagManager.MultiplePlans;
using Prism.Commands;

namespace MiraLor.Controls.Dialogs.MultiplePlans
{
    /// <summary>
    ///     ViewModel that provides the info for MultiplePlansDialog
    /// </summary>
    public class MultiplePlansDialogViewModel : AutoCloseOnPremiumViewModel
    {
        /// <summary>
        /// Divisors that convert a yearly price into a per-month or per-week amount for the savings
        /// calculation.
        /// </summary>
        private static readonly decimal MonthsPerYear = 12m;
        private static readonly decimal WeeksPerYear = 52m;

        private const string ScreenName = "Multiple plans";
        private readonly IGA4Analytics ga4Analytics;
        private readonly IDialogsService dialogsService;
        private readonly IPricingInfoService pricingInfoService;
        private readonly ITrialAvailability trialAvailability;
        private readonly IMultiplePlansConfigProvider multiplePlansConfigProvider;
        private readonly ILogger logger;
        private readonly ITelemetry telemetry;
        private readonly IUpgrader upgrader;

        private GA4UserFlowData userFlowData;
        /// <summary>
        /// Set in the constructor; Upgrade reports the time elapsed since then to analytics.
        /// </summary>
        private DateTime timeOfCreationUtc;

        private string discountCode;
        private bool isBusy;
        private bool usePrimaryPlans;
        private bool hasAlternativePlans;
        private string yearlySavingsText;
        /// <summary>
        /// Starts as the monthly label so the tab has text before ComputeAlternativePlansLabel
        /// runs.
        /// </summary>
        private string alternativePlansLabel = SharedStrings.MonetizationTabMonthly;
        

        protected bool isTrialAvailable = false;
        protected string clickedBy = null;

        public MultiplePlansDialogViewModel(
            IUpgrader upgrader,
            IGA4Analytics ga4Analytics,
            IDialogsService dialogsService,
            IPricingInfoService pricingInfoService,
            ITrialAvailability trialAvailability,
            IMultiplePlansConfigProvider multiplePlansConfigProvider,
            IApplicationModeViewModel applicationMode,
            IApplicationMode applicationModeService,
            ILogger logger,
            ITelemetry telemetry)
            : base(applicationModeService)
        {
            this.upgrader = upgrader;
            this.ga4Analytics = ga4Analytics;
            this.dialogsService = dialogsService;
            this.pricingInfoService = pricingInfoService;
            ApplicationMode = applicationMode;
            this.logger = logger;
            this.telemetry = telemetry;
            this.trialAvailability = trialAvailability;
            this.multiplePlansConfigProvider = multiplePlansConfigProvider;

            // Captured before anything loads, so the elapsed time sent on upgrade includes the
            // wait for plan prices.
            timeOfCreationUtc = DateTime.UtcNow;

            InitCommands();
        }

        public ICommand UpgradeCommand { get; private set; }
        public ICommand SelectPlanCommand { get; private set; }
        public ICommand CloseCommand { get; private set; } 
        public ICommand SignInCommand { get; private set; }
        public ICommand ActivateCommand { get; private set; }

        public bool IsBusy
        {
            get { return isBusy; }
            private set { SetProperty(ref isBusy, value); }
        }

        /// <summary>
        /// Gets the ViewModel that controls the UI depending on desktop Standalone/DraraTor mode
        /// </summary>
        public IApplicationModeViewModel ApplicationMode { get; }

        /// <summary>
        /// Returns null until InitPlans assigns the lists, which is why callers such as
        /// SelectedPlan use null-conditional access.
        /// </summary>
        public IEnumerable<OfficeSuitePlanInfo> Plans => UsePrimaryPlans ? PrimaryPlans : AlternativePlans;
        public IEnumerable<OfficeSuitePlanInfo> PrimaryPlans { get; private set; }
        public IEnumerable<OfficeSuitePlanInfo> AlternativePlans { get; private set; }

        public bool UsePrimaryPlans
        {
            get { return usePrimaryPlans; }
            set
            {
                // Plans and SelectedPlan depend on this flag, so both are re-raised. Each list
                // keeps its own IsSelected state, so switching tabs shows that list's own
                // selection.
                SetProperty(ref usePrimaryPlans, value);
                RaisePropertyChanged(nameof(Plans));
                RaisePropertyChanged(nameof(SelectedPlan));
            }
        }

        public bool HasAlternativePlans
        {
            get { return hasAlternativePlans; }
            set
            {
                SetProperty(ref hasAlternativePlans, value);
            }
        }

        public string YearlySavingsText
        {
            get { return yearlySavingsText; }
            private set
            {
                SetProperty(ref yearlySavingsText, value);
            }
        }

        public string AlternativePlansLabel
        {
            get { return alternativePlansLabel; }
            private set
            {
                SetProperty(ref alternativePlansLabel, value);
            }
        }

        public bool SignInToEdit { get; private set; } = false;

        public bool ShowOnboarding { get; private set; } = false;

        public bool IsClosable { get; private set; }

        public bool ShowPaywallActivate { get; private set; } = false;

        /// <summary>
        /// Returns the first selected plan in the current list. Upgrade reads it many times, and
        /// each read runs this lookup again.
        /// </summary>
        public OfficeSuitePlanInfo SelectedPlan => Plans?.FirstOrDefault(plan => plan.IsSelected);

        public override void OnDialogOpened(IDialogParameters parameters)
        {
            base.OnDialogOpened(parameters);
            // Only this parameter type triggers loading; with any other parameters the plan lists
            // stay null.
            if (parameters is OfficeSuiteMultiplePlansDialogParameters officeSuiteMultiplePlansDialogParameters)
            {
                isTrialAvailable = trialAvailability.IsTrialAvailable;
                clickedBy = officeSuiteMultiplePlansDialogParameters.ClickedBy;
                discountCode = officeSuiteMultiplePlansDialogParameters.DiscountCode;
                userFlowData = officeSuiteMultiplePlansDialogParameters.UserFlowData;
                userFlowData.TryAddScreenName(ScreenName);
                SignInToEdit = officeSuiteMultiplePlansDialogParameters.SignInToEdit;
                ShowOnboarding = officeSuiteMultiplePlansDialogParameters.ShowOnboarding;
                IsClosable = officeSuiteMultiplePlansDialogParameters.IsClosable;
                ShowPaywallActivate = officeSuiteMultiplePlansDialogParameters.ShowPaywallActivate;
                ga4Analytics.TrackPremiumShownStep1(userFlowData, ScreenName, isTrialAvailable);
                // Runs without being awaited. InitPlans catches its own exceptions, and Forget
                // hands anything else to the logger.
                InitPlans(multiplePlansConfigProvider.GetMultiplePlansConfig()).Forget(logger);
            }
        }

        private async Task InitPlans(MultiplePlansConfiguration multiplePlansConfig)
        {
            // Setting UsePrimaryPlans here raises Plans while the lists are still null;
            // SelectedPlan copes because of its null-conditional access.
            IsBusy = true;
            UsePrimaryPlans = true;
            HasAlternativePlans = multiplePlansConfig.EnableAlternativeInApps &&
                                  multiplePlansConfig.AlternativeInApps.Any();

            var plans = new List<OfficeSuitePlanInfo>();
            var alternativePlans = new List<OfficeSuitePlanInfo>();

            try
            {
                // Union removes ids that appear in both lists, so a shared plan is priced once.
                // CreatePlan still builds a separate object for each list, so the two selections
                // stay independent.
                var allInAppPlanIds = HasAlternativePlans
                    ? multiplePlansConfig.InApps.Union(multiplePlansConfig.AlternativeInApps).ToList()
                    : multiplePlansConfig.InApps.ToList();

                var plansInfo = await pricingInfoService.GetPlansInfo(allInAppPlanIds, discountCode);

                plans.AddRange(multiplePlansConfig.InApps.Select(inApp => CreatePlan(inApp, plansInfo, true)));

                if (HasAlternativePlans)
                {
                    alternativePlans.AddRange(multiplePlansConfig.AlternativeInApps.Select(inApp => CreatePlan(inApp, plansInfo, false)));
                }

                // The lists are materialized so that IsSelected changes made later stick to the
                // same objects; a deferred Select would create new plan objects on each
                // enumeration.
                PrimaryPlans = plans.ToList();
                AlternativePlans = alternativePlans.ToList();

                // CreatePlan selects only multi-account plans. When a list has none, its first
                // plan is selected instead, so each non-empty list always has a selection.
                PreselectFirstPlanIfNoneSelected(PrimaryPlans);
                PreselectFirstPlanIfNoneSelected(AlternativePlans);

                // Computed after preselection and before the notifications, so the view gets the
                // savings text and the tab label together with the final lists.
                YearlySavingsText = ComputeYearlySavingsText(PrimaryPlans, AlternativePlans);
                AlternativePlansLabel = ComputeAlternativePlansLabel(AlternativePlans);

                RaisePropertyChanged(nameof(Plans));
                RaisePropertyChanged(nameof(SelectedPlan));
            }
            catch (Exception ex)
            {
                logger.LogError("Failed to load plans info in MultiplePlansDialogViewModel", ex);
                telemetry.SendException(ex);
                // On any failure the dialog closes first and then a generic error dialog is shown,
                // so the user never sees an empty plan list.
                RaiseRequestClose(null);
                dialogsService.ShowGenericErrorDialog();
            }
            finally
            {
                IsBusy = false;
            }
        }

        /// <summary>
        /// Builds the display object for one plan id using the prices fetched in one batch. The
        /// isPrimaryPlan argument only controls whether the most-expensive tag is shown.
        /// </summary>
        private OfficeSuitePlanInfo CreatePlan(string inApp, PlansInfo plansInfo, bool isPrimaryPlan)
        {
            plansInfo.Plans.TryGetValue(inApp, out Plan plan);
            // Trial availability is checked per plan id here. This local hides the field of the
            // same name, which holds the general availability used for analytics.
            var isTrialAvailable = trialAvailability.CanStartTrial(inApp);
            var hasDiscount = plan.Price.DiscountType != null;
            // A plan with more than one account counts as the most expensive option. It starts
            // selected in both lists, but it is tagged only in the primary list.
            var isMostExpensiveOption = plan.AdditionalInfo.NumberOfAccounts > 1;
            var showMostExpensiveTag = isMostExpensiveOption && isPrimaryPlan;
            var officeSuitePlanInfo = new OfficeSuitePlanInfo(plan, inApp, isTrialAvailable, hasDiscount, plansInfo.Currency, showMostExpensiveTag)
            {
                IsSelected = isMostExpensiveOption
            };
            return officeSuitePlanInfo;
        }

        private void InitCommands()
        {
            UpgradeCommand = new DelegateCommand(Upgrade);
            SelectPlanCommand = new DelegateCommand<EventToCommandArgs>(SelectPlan);
            CloseCommand = new DelegateCommand(Close);
            SignInCommand = new DelegateCommand(SignIn);
            ActivateCommand = new DelegateCommand(GoToActivate);
        }

        private void SignIn()
        {
            RaiseRequestClose(null);
            string description = ShowOnboarding ? SharedStrings.LoginDialogFreeFeaturesDescription : SharedStrings.LoginDialogBasicEditingDescription;
            var loginDialogParameters = new LoginDialogParameters(clickedBy, SharedStrings.SignInButtonText, description);
            dialogsService.ShowLoginDialog(loginDialogParameters);
        }

        private void Close()
        {
            RaiseRequestClose(null);
        }

        /// <summary>
        /// The command parameter must be one of the current Plans. Otherwise FirstOrDefault returns
        /// null, and setting IsSelected throws.
        /// </summary>
        private void SelectPlan(EventToCommandArgs args)
        {
            var selectedPlan = (OfficeSuitePlanInfo)args.CommandParameter;

            // Every plan in the current list is cleared first, so exactly one plan is selected
            // afterwards, even if CreatePlan had preselected several.
            foreach (var plan in Plans)
            {
                plan.IsSelected = false;
            }

            Plans.FirstOrDefault(plan => plan == selectedPlan).IsSelected = true;
            RaisePropertyChanged(nameof(SelectedPlan));
        }

        private void Upgrade()
        {
            // The dialog closes before the purchase flow starts. Errors from it therefore show a
            // separate error dialog instead of appearing in this one.
            RaiseRequestClose(null);

            ga4Analytics.TrackPremiumClicked(userFlowData, ScreenName, SelectedPlan.IsTrialAvailable,
                timeOfCreationUtc.SinceUtcNow());

            try
            {
                // Passes the selected plan's product, billing and trial period, currency, sell
                // price and storage to the cart. The last argument is true when the plan includes
                // at least one mobile device.
                var cartParams = new CartRedirectParams(
                    SelectedPlan.AdditionalInfo.PurchaseProduct,
                    SelectedPlan.Plan.BillingPeriod,
                    SelectedPlan.TrialPeriod,
                    SelectedPlan.Currency.Code,
                    SelectedPlan.Price.Sell,
                    SelectedPlan.AdditionalInfo.StorageInBytes,
                    SelectedPlan.AdditionalInfo.DevicesMobile > 0);

                upgrader.Upgrade(clickedBy, SelectedPlan.InApp, discountCode, userFlowData, cartParams);
            }
            catch (Exception ex)
            {
                logger.LogError("Failed to initiate upgrade from MultiplePlansDialogViewModel", ex);
                telemetry.SendException(ex);
                dialogsService.ShowGenericErrorDialog();
            }
        }

        /// <summary>
        /// Pairs each yearly primary plan with an alternative monthly or weekly plan of the same
        /// name. It works out the percentage saved by paying yearly and reports the smallest saving
        /// as a whole number. It returns an empty string when either list is null or no pair saves
        /// anything.
        /// </summary>
        private string ComputeYearlySavingsText(IEnumerable<OfficeSuitePlanInfo> primaryPlans, IEnumerable<OfficeSuitePlanInfo> alternativePlans)
        {
            var result = string.Empty;

            if (primaryPlans == null || alternativePlans == null)
            {
                return result;
            }

            // Plan names must be unique among the monthly and weekly alternative plans, or
            // ToDictionary throws and InitPlans shows its error path.
            var shorterPeriodByPlanName = alternativePlans
                .Where(p => p.BillingPeriod == BillingPeriodUnit.Monthly || p.BillingPeriod == BillingPeriodUnit.Weekly)
                .ToDictionary(p => p.AdditionalInfo.Name);

            var savingsPercentages = new List<double>();

            foreach (var primaryPlan in primaryPlans.Where(p => p.BillingPeriod == BillingPeriodUnit.Yearly))
            {
                if (shorterPeriodByPlanName.TryGetValue(primaryPlan.AdditionalInfo.Name, out var shorterPeriodPlan))
                {
                    // An intro price, when present, is used instead of the sell price on both
                    // sides of the comparison. A zero or negative short-period price is skipped to
                    // avoid dividing by zero.
                    var monthlyOrWeeklyPrice = shorterPeriodPlan.Price.IntroPrice ?? shorterPeriodPlan.Price.Sell;
                    if (monthlyOrWeeklyPrice > 0)
                    {
                        var yearlyPrice = primaryPlan.Price.IntroPrice ?? primaryPlan.Price.Sell;
                        var yearsPerMonthOrWeek = shorterPeriodPlan.BillingPeriod == BillingPeriodUnit.Weekly
                            ? WeeksPerYear
                            : MonthsPerYear;
                        var yearlyAmountPerMonthOrWeek = yearlyPrice / yearsPerMonthOrWeek;
                        // For example, monthly 10 and yearly 96 give 96 / 12 = 8 and (10 − 8) / 10
                        // × 100 = 20%. Weekly 2 and yearly 78 give 78 / 52 = 1.5, which is 25%.
                        var savingsPercentage = (double)((monthlyOrWeeklyPrice - yearlyAmountPerMonthOrWeek) / monthlyOrWeeklyPrice * 100);

                        if (savingsPercentage > 0)
                        {
                            savingsPercentages.Add(savingsPercentage);
                        }
                    }
                }
            }

            if (savingsPercentages.Count == 0)
            {
                return result;
            }

            // The smallest saving is floored, so 19.7% appears as 19. A saving under 1% floors to
            // 0, and the label is then omitted.
            var minimumSavingsPercentage = (int)Math.Floor(savingsPercentages.Min());
            return minimumSavingsPercentage > 0
                ? string.Format(SharedStrings.MonetizationTabYearlySavingsLabel, minimumSavingsPercentage)
                : result;
        }

        private string ComputeAlternativePlansLabel(IEnumerable<OfficeSuitePlanInfo> alternativePlans)
        {
            // If any alternative plan is weekly the tab is labelled weekly; otherwise, or when the
            // list is null, it is labelled monthly.
            return alternativePlans?.Any(p => p.BillingPeriod == BillingPeriodUnit.Weekly) ?? false
                ? SharedStrings.MonetizationTabWeekly
                : SharedStrings.MonetizationTabMonthly;
        }

        private bool HasSelection(IEnumerable<OfficeSuitePlanInfo> plans)
        {
            return plans.Any(plan => plan.IsSelected);
        }

        /// <summary>
        /// An empty list is left unchanged, so First is only called when at least one plan exists.
        /// </summary>
        private void PreselectFirstPlanIfNoneSelected(IEnumerable<OfficeSuitePlanInfo> plans)
        {
            if (!HasSelection(plans) && plans.Any())
            {
                plans.First().IsSelected = true;
            }
        }

        private void GoToActivate()
        {
            RaiseRequestClose(null);
            // The fixed string identifies this dialog as the source for the activate-with-key
            // dialog.
            var parameters = new ActivateKeyDialogParameters("MultiplePlansDialog");
            dialogsService.ShowActivateWithKeyDialog(parameters);
        }
    }
}
