/*
 * Shared base for the one-off offer step. It stores the analytics context, tags clickedBy with
 * ".CrossOfferDialog" and records the step-2 shown event on construction. It routes
 * ContinueCommand to the Continue that subclasses implement, along with the account count and
 * display name.
 */
using System.Collections.Generic;
using System.Windows.Input;

using PDFEditorApp.Dialogs.MultiplePlans.Features;

using Prism.Commands;

using MiraLor.Controls.Dialogs;
using MiraLor.TagManager;
using MiraLor.TagManager.Providers;
using MiraLor.Utils.Analytics;

namespace PDFEditorApp.Dialogs.MultiplePlans.Plans
{
    abstract class OneOffPlanViewModelBase : WizardStepViewModel
    {
        protected readonly IGA4Analytics ga4Analytics;
        protected readonly GA4UserFlowData userFlowData;
        protected readonly string clickedBy;

        public OneOffPlanViewModelBase(IStepTransition stepTransition, IPdfExtraPlanInfo oneOff, IGA4Analytics ga4Analytics, string clickedBy, GA4UserFlowData userFlowData) :
           base(stepTransition, null)
        {
            this.ga4Analytics = ga4Analytics;
            this.userFlowData = userFlowData;
            this.clickedBy = $"{clickedBy}.CrossOfferDialog";

            OneOff = oneOff;

            // The delegate binds to the abstract Continue, so clicks reach the subclass override.
            // Fields set in a subclass constructor are ready only after this base constructor
            // returns.
            ContinueCommand = new DelegateCommand(Continue);

            ga4Analytics.TrackPremiumShownStep2(userFlowData, screenName: "CrossOfferDialog",
                OneOff.IsTrialAvailable);
        }

        public override string Id => "OneOffPlan";

        public ICommand ContinueCommand { get; }

        public IPdfExtraPlanInfo OneOff { get; }

        /// <summary>
        /// Builds a new array of four rows on every read. Each row uses the single-key constructor,
        /// so none is marked free.
        /// </summary>
        public IEnumerable<PdfExtraFeatureViewModel> OneOffFeatures => new[]
        {
            new PdfExtraFeatureViewModel("FullPdfExperienceFeature"),
            new PdfExtraFeatureViewModel("BasicOfficeFormatConversionsFeature"),
            new PdfExtraFeatureViewModel("PdfExtraMultiplePlansFeature6"),
            new PdfExtraFeatureViewModel("PdfExtraMultiplePlansFeature8"),
        };
       
        public abstract int NumberOfAccounts { get; }

        public abstract string PlanDisplayName { get; }
        
        protected abstract void Continue();
    }
}
