/*
 * Shows the ultimate personal, ultimate team and one-off plans and lets the user pick one.
 * SelectPlanCommand stores the chosen plan, which also sets the continue button's label.
 * ContinueCommand builds cart redirect parameters from that plan, calls the upgrader with an empty
 * user flow and the discount code, and finishes the wizard even if that fails.
 */
using System.Windows.Input;

using QuareFen.Core.Contracts.Interfaces;

using MiraLor;
using MiraLor.Controls.Dialogs;
using MiraLor.BrivoVia.Upgrade;
using MiraLor.TagManager.Providers;
using MiraLor.Utils.Analytics;

using OfficeSuite.Localization;

using Prism.Commands;
using DelegateCommand = Prism.Commands.DelegateCommand;

using PDFEditorApp.TagManager.Configurations;

namespace PDFEditorApp.Dialogs.MultiplePlans.Plans
{
    class UltimatePlansViewModel : WizardStepViewModel
    {
        private readonly string clickedBy;
        private readonly string discountCode;

        private PdfExtraPlanInfo selectedPlan;
        private readonly IPdfExtraUpgrader upgrader;

        public UltimatePlansViewModel(IStepTransition stepTransition, string defaultNavigateBackStep,
            PdfExtraPlanInfo ultimatePersonal, PdfExtraPlanInfo ultimateTeam, PdfExtraPlanInfo oneOff, IPdfExtraUpgrader upgrader, string clickedBy, string discountCode) : 
            base(stepTransition, defaultNavigateBackStep)
        {
            SelectPlanCommand = new DelegateCommand<EventToCommandArgs>(SelectPlan);
            ContinueCommand = new DelegateCommand(Continue);

            UltimatePersonal = ultimatePersonal;
            UltimateTeam = ultimateTeam;
            OneOff = oneOff;
            
            // Ultimate personal is preselected. It is set on the field, so no change notification
            // fires during construction.
            selectedPlan = ultimatePersonal;
            
            this.upgrader = upgrader;
            this.clickedBy = clickedBy;
            this.discountCode = discountCode;
        }

        public override string Id => null;

        public ICommand SelectPlanCommand { get; }

        public ICommand ContinueCommand { get; }

        /// <summary>
        /// Recomputed on each read. The SelectedPlan setter raises its change, so the bound button
        /// text follows the selection.
        /// </summary>
        public string ContinueLabel => SelectedPlan.IsTrialAvailable
            ? LocalizersRegistry.Localize("StartTrialButton")
            : LocalizersRegistry.Localize("ContinueButtonFormalForm");


        public PdfExtraPlanInfo SelectedPlan
        {
            get => selectedPlan;
            set
            {
                // SetProperty returns false when the same plan is set again, so reselecting it
                // raises nothing.
                if (SetProperty(ref selectedPlan, value))
                {
                    RaisePropertyChanged(nameof(ContinueLabel));
                }
            }
        }

        public PdfExtraPlanInfo UltimatePersonal { get; }

        public PdfExtraPlanInfo UltimateTeam { get; }

        public PdfExtraPlanInfo OneOff { get; }

        /// <summary>
        /// Plain string keys, the same four used for the feature rows in OneOffPlanViewModelBase.
        /// </summary>
        public IEnumerable<string> OneOffFeatures => new[]
        {
            "FullPdfExperienceFeature",
            "BasicOfficeFormatConversionsFeature",
            "PdfExtraMultiplePlansFeature6",
            "PdfExtraMultiplePlansFeature8",
        };
        
        private void SelectPlan(EventToCommandArgs args)
        {
            // CommandParameter must be a PdfExtraPlanInfo; any other type throws
            // InvalidCastException here.
            SelectedPlan = (PdfExtraPlanInfo)args.CommandParameter;
        }

        private void Continue()
        {
            try
            {
                var redirectParams = new CartRedirectParams(selectedPlan.AdditionalInfo.PurchaseProduct, selectedPlan.Plan.BillingPeriod, selectedPlan.TrialPeriod, selectedPlan.Currency.Code, selectedPlan.Plan.Price.Sell, 
                    selectedPlan.AdditionalInfo.StorageInBytes,
                    selectedPlan.AdditionalInfo.DevicesMobile > 0);

                // Analytics get GA4UserFlowData.GetEmpty(), because this step stores no flow data.
                upgrader.Upgrade(clickedBy, selectedPlan.InApp, isTrialAvailable: selectedPlan.IsTrialAvailable, 
                    discountCode, GA4UserFlowData.GetEmpty(), redirectParams);
            }
            catch
            {
                // ignore
            }
            finally
            {
                stepTransition.Finish();
            }
        }
    }
}
