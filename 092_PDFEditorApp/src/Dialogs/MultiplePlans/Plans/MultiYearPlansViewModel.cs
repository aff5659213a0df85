/*
 * View model for the wizard step that offers premium for one, two or three years. The two-year
 * plan starts selected, and the view can change the selection through SelectPlanCommand. Continue
 * starts the upgrade for the selected plan and finishes the wizard, while an explicit close starts
 * the upgrade for the one-year plan instead. Price lines are filled into localized templates from
 * each plan's discounted full price and a year count.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Input;
using MiraLor;
using MiraLor.Controls.Dialogs;
using MiraLor.BrivoVia.Upgrade;
using MiraLor.Utils.Analytics;
using OfficeSuite.Localization;
using Prism.Commands;
using OfficeSuite.BrivoVia.Extensions;
using DelegateCommand = Prism.Commands.DelegateCommand;

namespace PDFEditorApp.Dialogs.MultiplePlans.Plans;

public class MultiYearPlansViewModel : WizardStepViewModel
{
    private readonly GA4UserFlowData userFlowData;
    private readonly IPdfExtraUpgrader upgrader;
    private readonly string discountCode;
    private readonly string clickedBy;

    private IPdfExtraPlanInfo selectedPlan;

    public MultiYearPlansViewModel(
        IStepTransition stepTransition,
        IPdfExtraPlanInfo oneYearPlan,
        IPdfExtraPlanInfo twoYearsPlan,
        IPdfExtraPlanInfo threeYearsPlan,
        IPdfExtraUpgrader upgrader,
        GA4UserFlowData userFlowData,
        string discountCode,
        string clickedBy) : base(stepTransition, null)
    {
        this.upgrader = upgrader;
        this.userFlowData = userFlowData;
        this.discountCode = discountCode;
        this.clickedBy = clickedBy;
        OneYearPlan = oneYearPlan;
        TwoYearsPlan = twoYearsPlan;
        ThreeYearsPlan = threeYearsPlan;
        // Preselecting two years means that continuing without a click buys the two-year plan.
        SelectedPlan = twoYearsPlan;

        ContinueCommand = new DelegateCommand(Continue);
        // CommandParameter must be an IPdfExtraPlanInfo or null. Any other object makes the cast
        // throw inside the command.
        SelectPlanCommand = new DelegateCommand<EventToCommandArgs>
        (
            (args) => SelectedPlan = (IPdfExtraPlanInfo)args.CommandParameter
        );
    }

    /// <summary>
    /// Matches the state name that WpfFeaturesViewModel passes to GoToState.
    /// </summary>
    public override string Id => "PremiumMultiYearPlans";

    public IEnumerable<string> Features => new[]
    {
        "EditAndCreateFeature2",
        "CombineAndOrganizeFeature3",
        "SignCompressProtectFeature2",
        "PdfExtraMultiplePlansFeature4"
    };

    public IPdfExtraPlanInfo SelectedPlan
    {
        get => selectedPlan;
        private set => SetProperty(ref selectedPlan, value);
    }

    public IPdfExtraPlanInfo OneYearPlan { get; }
    public IPdfExtraPlanInfo TwoYearsPlan { get; }
    public IPdfExtraPlanInfo ThreeYearsPlan { get; }
    /// <summary>
    /// Fills the second placeholder of the one-year template.
    /// </summary>
    public string OneYearPlanDuration => "1";
    public string OneYearPlanFullPrice => string.Format(
        LocalizersRegistry.Localize("LicenseDurationBilledForOneYear"),
        OneYearPlan.Price.FullPriceWithDiscount,
        OneYearPlanDuration);
    /// <summary>
    /// The plan is cast to PdfExtraPlanInfo, so reading this property throws if the two-year plan
    /// is another type. The year count comes from IntroPricePeriodCount, not from a fixed string.
    /// </summary>
    public string TwoYearsPlanFullPrice => string.Format(
        LocalizersRegistry.Localize("LicenseDurationBilledForManyYears"),
        TwoYearsPlan.Price.FullPriceWithDiscount,
        ((PdfExtraPlanInfo)TwoYearsPlan).AdditionalInfo.IntroPricePeriodCount);
    /// <summary>
    /// Discount percentages are fixed strings and are not calculated from the prices.
    /// </summary>
    public string TwoYearsDiscount => "30";
    public string ThreeYearsPlanFullPrice => string.Format(
        LocalizersRegistry.Localize("LicenseDurationBilledForManyYears"),
        ThreeYearsPlan.Price.FullPriceWithDiscount,
        ((PdfExtraPlanInfo)ThreeYearsPlan).AdditionalInfo.IntroPricePeriodCount);
    public string ThreeYearsDiscount => "40";
    public ICommand SelectPlanCommand { get; }
    public ICommand ContinueCommand { get; }

    /// <summary>
    /// The upgrade is started without awaiting it and the wizard finishes at once, so errors from
    /// Upgrade never reach this method.
    /// </summary>
    private void Continue()
    {
        Upgrade(SelectedPlan).Forget();
        stepTransition.Finish();
    }

    /// <summary>
    /// Closing the wizard explicitly sends the user to the one-year purchase, whatever SelectedPlan
    /// holds.
    /// </summary>
    public override void OnWizardExplicitClose()
    {
        Upgrade(OneYearPlan).Forget();
    }

    private async Task Upgrade(IPdfExtraPlanInfo planInfo)
    {
        // Requires the concrete PdfExtraPlanInfo type. Mobile support is passed as DevicesMobile >
        // 0, so a count of 2 gives true and a count of 0 gives false.
        var plan = (PdfExtraPlanInfo)planInfo;
        var parameters = new CartRedirectParams(
            plan.AdditionalInfo.PurchaseProduct,
            plan.Plan.BillingPeriod,
            plan.TrialPeriod,
            plan.Currency.Code,
            plan.Plan.Price.Sell,
            plan.AdditionalInfo.StorageInBytes,
            plan.AdditionalInfo.DevicesMobile > 0);

        // The trial flag comes from the plan alone, whereas WpfFeaturesViewModel also requires the
        // wizard-level trial availability.
        await upgrader.Upgrade(clickedBy, plan.InApp, plan.IsTrialAvailable, discountCode, userFlowData, parameters);
    }
}
