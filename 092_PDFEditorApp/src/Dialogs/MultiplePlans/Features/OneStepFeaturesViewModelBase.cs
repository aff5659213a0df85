/*
 * Backs the one-step plan table of the premium wizard, where the user chooses between an ultimate
 * and a premium plan and then continues. The two select commands only change SelectedPlan, and
 * each change recomputes the trial message and the continue-button label. The continue command
 * starts the abstract Continue without awaiting it, so derived classes decide how the purchase is
 * carried out. The features list is read once at construction, and the shown-step analytics event
 * is sent from the constructor.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Input;
using QuareFen.Core.Contracts.Interfaces;
using MiraLor.Controls.Dialogs;
using MiraLor.Controls.Dialogs.GoPremium.Features;
using MiraLor.Controls.Dialogs.Trial.TrialAvailability;
using MiraLor.Utils.Analytics;
using OfficeSuite.Localization;
using PDFEditorApp.Dialogs.MultiplePlans;
using Prism.Commands;

namespace PDFEditorApp.Dialogs.MultiplePlans.Features
{
    public abstract class OneStepFeaturesViewModelBase : WizardStepViewModel
    {
        /// <summary>
        /// Shared with derived classes so their Continue can report the click and reach the same
        /// flow data.
        /// </summary>
        protected readonly IGA4Analytics ga4Analytics;
        protected readonly ILogger logger;
        protected readonly string clickedBy;
        protected readonly GA4UserFlowData userFlowData;
        /// <summary>
        /// Global trial flag captured once; the selected plan must also offer a trial before the
        /// trial texts appear.
        /// </summary>
        protected readonly bool isTrialAvailable;
        private readonly IGeneralPremiumFeatures generalPremiumFeatures;

        private string continueLabel;
        private string trialMessage;
        private IPdfExtraPlanInfo selectedPlan;

        protected OneStepFeaturesViewModelBase(
            IStepTransition stepTransition,
            IGeneralPremiumFeatures generalPremiumFeatures,
            IPdfExtraPlanInfo ultimate,
            IPdfExtraPlanInfo premium,
            ITrialAvailability trialAvailability,
            IGA4Analytics ga4Analytics,
            ILogger logger,
            string clickedBy,
            GA4UserFlowData userFlowData)
            : base(stepTransition, null)
        {
            this.ga4Analytics = ga4Analytics;
            this.logger = logger;
            this.clickedBy = clickedBy;
            this.userFlowData = userFlowData;
            this.generalPremiumFeatures = generalPremiumFeatures;
            // Must be set before SelectedPlan is assigned below, because the setter runs
            // InitializeTexts, which reads this flag.
            isTrialAvailable = trialAvailability.IsTrialAvailable;

            SelectUltimateCommand = new DelegateCommand(() =>
            {
                SelectedPlan = Ultimate;
            });

            SelectPremiumCommand = new DelegateCommand(() =>
            {
                SelectedPlan = Premium;
            });

            ContinueCommand = new DelegateCommand(() =>
            {
                // The command does not await the task; it is handed to Forget with the logger.
                Continue().Forget(logger);
            });

            // Assigning through the property triggers InitializeTexts as soon as the value differs
            // from the current null field.
            SelectedPlan = ultimate;
            Ultimate = ultimate;
            Premium = premium;
            Features = GetFeatures();

            // Called explicitly so the texts are filled in even when the SelectedPlan setter above
            // reported no change.
            InitializeTexts();

            ga4Analytics.TrackPremiumShownStep1(userFlowData, "OneStepPlansTable", isTrialAvailable);
        }

        public override string Id => "Features";

        public IEnumerable<FeatureViewModel> Features { get; }

        /// <summary>
        /// Overridable so a derived step can supply a different feature list; the result is read
        /// once in the constructor.
        /// </summary>
        protected virtual IEnumerable<FeatureViewModel> GetFeatures()
        {
            return generalPremiumFeatures.GetFeatures();
        }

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
            set
            {
                // SetProperty returns false when the value is unchanged, so selecting the same
                // plan again does not rebuild the texts.
                var isPropertyChange = SetProperty(ref selectedPlan, value);
                if (isPropertyChange)
                {
                    InitializeTexts();
                }
            }
        }

        public ICommand SelectUltimateCommand { get; }

        public ICommand SelectPremiumCommand { get; }

        public IPdfExtraPlanInfo Ultimate { get; }

        public IPdfExtraPlanInfo Premium { get; }

        public ICommand ContinueCommand { get; }

        protected abstract Task Continue();

        private void InitializeTexts()
        {
            // Both flags must be true. For example, if trials are available but the premium plan
            // has none, choosing premium clears the message and shows the upgrade label.
            if (isTrialAvailable && SelectedPlan.IsTrialAvailable)
            {
                // The localized template is filled with the selected plan's TrialPeriod.
                TrialMessage = string.Format(LocalizersRegistry.Localize("PdfExtraMultiplePlansTrialMessage"), SelectedPlan.TrialPeriod);
                ContinueLabel = LocalizersRegistry.Localize("StartTrialButton");
            }
            else
            {
                // Null hides the trial message in the non-trial case.
                TrialMessage = null;
                ContinueLabel = GetBuyWithoutTrialButtonLabel();
            }
        }

        private string GetBuyWithoutTrialButtonLabel()
        {
            return LocalizersRegistry.Localize("UpgradeButton");
        }
    }
}
