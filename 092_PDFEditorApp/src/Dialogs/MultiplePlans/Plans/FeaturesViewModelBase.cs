/*
 * Base view model for the features step of the plans wizard. It holds the ultimate, premium and
 * one-off plans, tracks which one the user picked, and supplies the feature list each column
 * displays. The constructor selects ultimate, creates one command per plan, picks the
 * direct-purchase button text from a tag manager flag and records a "shown" analytics event. Each
 * plan command sets SelectedPlan first and then starts the subclass's Continue without awaiting
 * it, so Continue always reads the plan that was clicked.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Input;
using QuareFen.Core.Contracts.Interfaces;
using MiraLor.Controls.Dialogs;
using MiraLor.Controls.Dialogs.GoPremium;
using MiraLor.Controls.Dialogs.GoPremium.Features;
using MiraLor.Controls.Dialogs.Trial.TrialAvailability;
using MiraLor.BrivoVia.Upgrade;
using MiraLor.TagManager.Providers;
using MiraLor.Utils.Analytics;
using OfficeSuite.Localization;
using PDFEditorApp.Dialogs.MultiplePlans.Features;
using Prism.Commands;

namespace PDFEditorApp.Dialogs.MultiplePlans.Plans;
internal abstract class FeaturesViewModelBase : WizardStepViewModel
{
    protected readonly IGA4Analytics ga4Analytics;
    protected readonly ILogger logger;
    protected readonly string clickedBy;
    protected readonly GA4UserFlowData userFlowData;
    /// <summary>
    /// Trial availability is read once in the constructor. Later changes to the trial service are
    /// not reflected here.
    /// </summary>
    protected readonly bool isTrialAvailable;

    private string continueLabel;
    private string trialMessage;
    private IPdfExtraPlanInfo selectedPlan;

    /// <summary>
    /// Subclasses supply the label for the one-off column.
    /// </summary>
    public abstract string OneOffDisplayName { get; }

    /// <summary>
    /// Called only after ContinueToPlan has set SelectedPlan. Callers do not await the returned
    /// task.
    /// </summary>
    protected abstract Task Continue();

    protected FeaturesViewModelBase(
        IStepTransition stepTransition,
        IGeneralPremiumFeatures generalPremiumFeatures,
        IPdfExtraPlanInfo ultimate,
        IPdfExtraPlanInfo premium,
        IPdfExtraPlanInfo oneOff,
        ITrialAvailability trialAvailability,
        IGA4Analytics ga4Analytics,
        ILogger logger,
        string clickedBy,
        GA4UserFlowData userFlowData,
        ITagManagerBoolProvider tagManagerBoolProvider) : base(stepTransition, null)
    {
        this.ga4Analytics = ga4Analytics;
        this.logger = logger;
        this.clickedBy = clickedBy;
        this.userFlowData = userFlowData;
        isTrialAvailable = trialAvailability.IsTrialAvailable;

        // Ultimate starts out selected, so a view that highlights SelectedPlan shows ultimate
        // before any click.
        SelectedPlan = ultimate;

        Ultimate = ultimate;
        Premium = premium;
        OneOff = oneOff;

        // Each lambda reads its plan property when the command runs, and ContinueToPlan stores
        // that plan before calling Continue.
        ContinueToOneOffCommand = new DelegateCommand(() => ContinueToPlan(OneOff));
        ContinueToUltimateCommand = new DelegateCommand(() => ContinueToPlan(Ultimate));
        ContinueToPremiumCommand = new DelegateCommand(() => ContinueToPlan(Premium));

        // The result of TryGetBool is discarded and only buyButton decides the label: true gives
        // the Buy Now text, otherwise the Upgrade text.
        _ = tagManagerBoolProvider.TryGetBool("changeDirectPurchaseButtonToBuyNow", out bool buyButton);
        DirectPurchaseButtonText = buyButton ? LocalizersRegistry.Localize("MultiplePlansBuyNowButton") : LocalizersRegistry.Localize("UpgradeButton");

        // Fires once for each view model created, tagged with the trial state captured above.
        ga4Analytics.TrackPremiumShownStep1(userFlowData, "OneStepPlansTable", isTrialAvailable);
    }

    /// <summary>
    /// The wizard knows this step by this state id. WpfFeaturesViewModel leaves it by moving to
    /// "PremiumMultiYearPlans".
    /// </summary>
    public override string Id => "Features";

    public string ContinueLabel
    {
        get => continueLabel;
        private set => SetProperty(ref continueLabel, value);
    }

    public string TrialMessage
    {
        get => trialMessage;
        private set => SetProperty(ref trialMessage, value);
    }

    public IPdfExtraPlanInfo SelectedPlan
    {
        get => selectedPlan;
        set => SetProperty(ref selectedPlan, value);
    }

    public IPdfExtraPlanInfo Ultimate { get; }
    public IPdfExtraPlanInfo Premium { get; }
    public IPdfExtraPlanInfo OneOff { get; }

    public ICommand ContinueToUltimateCommand { get; }
    public ICommand ContinueToPremiumCommand { get; }
    public ICommand ContinueToOneOffCommand { get; }
    /// <summary>
    /// The selection must be set before Continue runs, because Continue branches on SelectedPlan
    /// and buys that plan.
    /// </summary>
    private void ContinueToPlan(IPdfExtraPlanInfo plan)
    {
        SelectedPlan = plan;
        // Not awaited, so the command returns immediately while Continue keeps running; the logger
        // is handed to Forget.
        Continue().Forget(logger);
    }

    public string DirectPurchaseButtonText { get; }

    /// <summary>
    /// Each feature-list getter builds a new array on every read, so each binding read gets fresh
    /// PdfExtraFeatureViewModel instances. The strings are keys passed to that constructor.
    /// </summary>
    public IEnumerable<PdfExtraFeatureViewModel> FreeFeatures => new[]
    {
        new PdfExtraFeatureViewModel("ReadFeature"),
        new PdfExtraFeatureViewModel("CommentFeature"),
        new PdfExtraFeatureViewModel("PdfExtraMultiplePlansFeature8")
    };
    public IEnumerable<PdfExtraFeatureViewModel> PremiumFeatures => new[]
    {
        new PdfExtraFeatureViewModel("AllFeaturesForFreeFeature"),
        new PdfExtraFeatureViewModel("EditAndCreateFeature"),
        new PdfExtraFeatureViewModel("CombineAndOrganizeFeature"),
        new PdfExtraFeatureViewModel("SignCompressProtectFeature"),
        new PdfExtraFeatureViewModel("PdfExtraMultiplePlansFeature4")
    };
    public IEnumerable<PdfExtraFeatureViewModel> OneOffFeatures => new[]
    {
        new PdfExtraFeatureViewModel("AllFeaturesForFreeFeature"),
        new PdfExtraFeatureViewModel("EditAndCreateFeature"),
        new PdfExtraFeatureViewModel("CombineAndOrganizeFeature"),
        new PdfExtraFeatureViewModel("SignCompressProtectFeature"),
        new PdfExtraFeatureViewModel("PdfExtraMultiplePlansFeature8")
    };
    /// <summary>
    /// Unlike the other lists, some entries here pass two flags and an array of detail keys. Three
    /// entries pass false then true, and the conversion entry passes false then false.
    /// </summary>
    public IEnumerable<PdfExtraFeatureViewModel> UltimateFeatures => new[]
    {
        new PdfExtraFeatureViewModel("AllFeaturesForFreeFeature"),
        new PdfExtraFeatureViewModel(
            "EditAndCreateFeature",
            false,
            true,
            new[]
            {
                "EditAndCreateFeatureInfo1",
                "EditAndCreateFeatureInfo2",
                "EditAndCreateFeatureInfo3",
                "EditAndCreateFeatureInfo4"
            }),
        new PdfExtraFeatureViewModel(
            "CombineAndOrganizeFeature",
            false,
            true,
            new[]
            {
                "CombineAndOrganizeFeatureInfo1",
                "CombineAndOrganizeFeatureInfo2"
            }),
        new PdfExtraFeatureViewModel(
            "SignCompressProtectFeature",
            false,
            true,
            new[]
            {
                "ConvertCompressProtectFeatureInfo2",
                "QuickSignFeatureInfo",
                "ConvertCompressProtectFeatureInfo4",
                "EncryptAndProtectFeatureInfo"
            }),
        new PdfExtraFeatureViewModel(
            "ConvertPdfFeature3",
            false,
            false,
            new[]
            {
                "RecognizeTextFeatureInfo",
                "ConvertMicrosoft365FormatsFeatureInfo",
                "ConvertBetween30FormatsFeatureInfo",
                "TranslatePDFsFeatureInfo"
            }),
        new PdfExtraFeatureViewModel("CreateAndEditFormsFeature"),
        new PdfExtraFeatureViewModel("PdfExtraUltimatePlansFeature1"),
        new PdfExtraFeatureViewModel("MobileAndroidIosVersionFeature"),
    };
}
