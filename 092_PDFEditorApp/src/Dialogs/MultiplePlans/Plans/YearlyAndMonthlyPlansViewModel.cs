/*
 * Runs a plan picker with three durations, each keeping its own remembered choice.
 * SelectedPlanDuration decides which of the monthly, yearly or lifetime choices becomes the active
 * plan. SelectPlanCommand writes a clicked plan into the slot for the current duration and makes
 * it active. ContinueCommand turns the active plan into cart redirect parameters for the upgrader,
 * then finishes the wizard. The active plan lives only in the selectedPlan field and raises no
 * change notification.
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

namespace PDFEditorApp.Dialogs.MultiplePlans.Plans
{
    class YearlyAndMonthlyPlansViewModel : WizardStepViewModel
    {
        private readonly string clickedBy;

        /// <summary>
        /// Stored as an int and cast to PlanDuration on each use. A value outside the Monthly,
        /// Yearly and Lifetime cases throws NotSupportedException.
        /// </summary>
        private int selectedPlanDuration;
        
        private PdfExtraPlanInfo selectedPlan;
        private readonly IUpgrader upgrader;
        private PdfExtraPlanInfo selectedMonthlyPlan;
        private PdfExtraPlanInfo selectedYearlyPlan;
        private PdfExtraPlanInfo selectedLifetimePlan;

        public YearlyAndMonthlyPlansViewModel(IStepTransition stepTransition, string defaultNavigateBackStep,
            PdfExtraPlanInfo yearly, PdfExtraPlanInfo monthly, PdfExtraPlanInfo yearlyTeam, PdfExtraPlanInfo monthlyTeam, PdfExtraPlanInfo oneOff, IUpgrader upgrader, string clickedBy, bool isTrialAvailable) : 
            base(stepTransition, defaultNavigateBackStep)
        {
            SelectPlanCommand = new DelegateCommand<EventToCommandArgs>(SelectPlan);
            ContinueCommand = new DelegateCommand(Continue);

            this.Yearly = yearly;
            Monthly = monthly;
            YearlyTeam = yearlyTeam;
            MonthlyTeam = monthlyTeam;
            OneOff = oneOff;
            
            // The duration setter runs before the three per-duration slots are filled, so the plan
            // it picks here is null. That is why selectedPlan is set to the yearly plan at the
            // end.
            SelectedPlanDuration = 1;
            SelectedMonthlyPlan = Monthly;
            SelectedYearlyPlan = Yearly;
            SelectedLifetimePlan = OneOff;
            selectedPlan = SelectedYearlyPlan;
            
            this.upgrader = upgrader;
            this.clickedBy = clickedBy;
        }

        public override string Id => null;

        public ICommand SelectPlanCommand { get; }

        public ICommand ContinueCommand { get; }

        public int SelectedPlanDuration
        {
            get => selectedPlanDuration;
            set
            {
                // The switch runs even when SetProperty reports no change. Setting the same
                // duration again still resets the active plan to that duration's remembered
                // choice.
                SetProperty(ref selectedPlanDuration, value);
                
                var planDuration = (PlanDuration)SelectedPlanDuration;
                switch (planDuration)
                {
                    case PlanDuration.Monthly:
                        selectedPlan = SelectedMonthlyPlan;
                        break;
                    case PlanDuration.Yearly:
                        selectedPlan = SelectedYearlyPlan;
                        break;
                    case PlanDuration.Lifetime:
                        selectedPlan = SelectedLifetimePlan;
                        break;
                    default:
                        throw new NotSupportedException("Plan duration not supported: " + (PlanDuration) SelectedPlanDuration);
                }
            }
        }

        public PdfExtraPlanInfo SelectedMonthlyPlan
        {
            get => selectedMonthlyPlan;
            
            set => SetProperty(ref selectedMonthlyPlan, value);
        }
        
        public PdfExtraPlanInfo SelectedYearlyPlan
        {
            get => selectedYearlyPlan;
            
            set
            {
                SetProperty(ref selectedYearlyPlan, value);
                // TrialMessage depends on the yearly choice, so its change is raised on every set,
                // even when the value did not change.
                RaisePropertyChanged(nameof(TrialMessage));
            }
        }

        public PdfExtraPlanInfo SelectedLifetimePlan
        {
            get => selectedLifetimePlan;
            
            set => SetProperty(ref selectedLifetimePlan, value);
        }

        public PdfExtraPlanInfo Yearly { get; }

        public PdfExtraPlanInfo Monthly { get; }

        public PdfExtraPlanInfo YearlyTeam { get; }

        public PdfExtraPlanInfo MonthlyTeam { get; }

        public PdfExtraPlanInfo OneOff { get; }

        /// <summary>
        /// Empty when the chosen yearly plan has no trial. Otherwise the localized pattern gets the
        /// Yearly plan's TrialPeriod, so a TrialPeriod of 7 fills its placeholder with 7.
        /// </summary>
        public string TrialMessage
        {
            get
            {
                if (!SelectedYearlyPlan.IsTrialAvailable)
                {
                    return string.Empty;
                }

                return string.Format(LocalizersRegistry.Localize("PdfExtraMultiplePlansTrialMessage"), Yearly.TrialPeriod);
            }
        }

        /// <summary>
        /// Writes the clicked plan into the slot for the current duration, so switching away and
        /// back restores it. The plan also becomes active at once.
        /// </summary>
        private void SelectPlan(EventToCommandArgs args)
        {
            var plan = (PdfExtraPlanInfo)args.CommandParameter;
            
            var planDuration = (PlanDuration)SelectedPlanDuration;
            switch (planDuration)
            {
                case PlanDuration.Monthly:
                    SelectedMonthlyPlan = plan;
                    break;
                case PlanDuration.Yearly:
                    SelectedYearlyPlan = plan;
                    break;
                case PlanDuration.Lifetime:
                    SelectedLifetimePlan = plan;
                    break;
                default:
                    throw new NotSupportedException("Plan duration not supported: " + (PlanDuration) SelectedPlanDuration);
            }
            selectedPlan = plan;
        }

        private void Continue()
        {
            try
            {
                // The trial period, the storage and the mobile-device flag are read from the inner
                // Plan object here. A DevicesMobile above zero becomes true.
                var redirectParams = new CartRedirectParams(selectedPlan.AdditionalInfo.PurchaseProduct, selectedPlan.Plan.BillingPeriod, selectedPlan.Plan.TrialPeriod, selectedPlan.Currency.Code, selectedPlan.Plan.Price.Sell, 
                    selectedPlan.Plan.AdditionalInfo.StorageInBytes,
                    selectedPlan.Plan.AdditionalInfo.DevicesMobile > 0);

                // This IUpgrader overload takes no trial flag and is given an empty GA4 user flow.
                upgrader.Upgrade(clickedBy, selectedPlan.InApp, string.Empty, GA4UserFlowData.GetEmpty(), redirectParams);
            }
            catch
            {
                // ignore
            }
            finally
            {
                // Always runs, so the wizard closes even when building the parameters or upgrading
                // throws; those exceptions are swallowed.
                stepTransition.Finish();
            }
        }
    }
}
