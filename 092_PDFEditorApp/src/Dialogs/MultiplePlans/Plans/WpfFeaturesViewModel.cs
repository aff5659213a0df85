/*
 * Concrete features step that decides what happens to the chosen plan. Premium is redirected to
 * the multi-year step when the config provider allows it. Otherwise the step records a click,
 * finishes the wizard and calls the upgrader with cart parameters built from the plan. The
 * constructor accepts concrete PdfExtraPlanInfo plans, which is why the later casts back from the
 * interface succeed.
 */
using System.Threading.Tasks;
using QuareFen.Core.Contracts.Interfaces;
using MiraLor.Controls.Dialogs;
using MiraLor.Controls.Dialogs.GoPremium;
using MiraLor.Controls.Dialogs.GoPremium.Features;
using MiraLor.Controls.Dialogs.Trial.TrialAvailability;
using MiraLor.BrivoVia.Upgrade;
using MiraLor.TagManager.Providers;
using MiraLor.Utils.Analytics;
using PDFEditorApp.Dialogs.MultiplePlans.Plans;
using PDFEditorApp.TagManager.Configurations;

namespace PDFEditorApp.Dialogs.MultiplePlans.Plans;

internal class WpfFeaturesViewModel : FeaturesViewModelBase
{
    private readonly IPdfExtraUpgrader upgrader;
    private readonly string discountCode;
    private readonly IMultiYearPlansConfigProvider multiYearPlansConfigProvider;

    public WpfFeaturesViewModel(
        IStepTransition stepTransition,
        IGeneralPremiumFeatures generalPremiumFeatures,
        PdfExtraPlanInfo ultimate,
        PdfExtraPlanInfo premium,
        PdfExtraPlanInfo oneOff,
        IPdfExtraUpgrader upgrader,
        ITrialAvailability trialAvailability,
        IGA4Analytics ga4analytics,
        ILogger logger,
        string clickedBy,
        GA4UserFlowData userFlowData,
        string discountCode,
        IMultiYearPlansConfigProvider multiYearPlansConfigProvider,
        ITagManagerBoolProvider tagManagerBoolProvider) : base
        (
            stepTransition,
            generalPremiumFeatures,
            ultimate,
            premium,
            oneOff,
            trialAvailability,
            ga4analytics,
            logger,
            clickedBy,
            userFlowData,
            tagManagerBoolProvider
        )
    {
        this.upgrader = upgrader;
        this.discountCode = discountCode;
        this.multiYearPlansConfigProvider = multiYearPlansConfigProvider;
    }

    /// <summary>
    /// Relies on OneOff being the PdfExtraPlanInfo passed to the constructor.
    /// </summary>
    public override string OneOffDisplayName => ((PdfExtraPlanInfo)OneOff).AdditionalInfo.PlanDisplayName;

    protected override async Task Continue()
    {
        // This is a reference comparison, so only the exact Premium instance is redirected.
        // Returning here skips the click analytics and the upgrade, which are left to the
        // multi-year step.
        if (SelectedPlan == Premium && multiYearPlansConfigProvider.ShowPremiumMultiYearPlans())
        {
            stepTransition.GoToState("PremiumMultiYearPlans", null);
            return;
        }

        // Trial applies only when both the wizard and the plan allow it. For example, a wizard
        // value of true and a plan value of false gives false.
        bool isTrial = isTrialAvailable && SelectedPlan.IsTrialAvailable;
        ga4Analytics.TrackPremiumClicked(userFlowData, isTrial);
        // The wizard finishes before the upgrade starts, so closing does not wait for the purchase
        // flow.
        stepTransition.Finish();

        // Any exception raised while building the parameters or inside Upgrade is caught and
        // dropped, so failures after Finish do not reach the caller.
        try
        {
            var plan = (PdfExtraPlanInfo)SelectedPlan;
            var parameters = new CartRedirectParams(
                plan.AdditionalInfo.PurchaseProduct,
                plan.Plan.BillingPeriod,
                plan.TrialPeriod,
                plan.Currency.Code,
                plan.Plan.Price.Sell,
                plan.AdditionalInfo.StorageInBytes,
                plan.AdditionalInfo.DevicesMobile > 0);
            await upgrader.Upgrade(clickedBy, SelectedPlan.InApp, isTrial, discountCode, userFlowData, parameters);
        }
        catch
        {
        }
    }
}
