/*
 * Runs the one-step purchase wizard. It keeps the injected services and, when opened with
 * OneStepDialogParameters, starts at the plan-selection step. It then builds each later step view
 * model on demand by its id, passing each step only the services that step takes.
 */
using QuareFen.Framework.Wpf.DialogService;
using MiraLor.Controls.Dialogs.DialogStepTransitions;
using MiraLor.Controls.Dialogs.Trial.TrialAvailability;
using MiraLor.Controls.Dialogs.WizardDialogService.Steps;
using MiraLor.DialogServices.Parameters;
using MiraLor.BrivoVia;
using MiraLor.BrivoVia.Upgrade;
using MiraLor.TagManager.Providers.ABTests;
using MiraLor.Utils.Analytics;
using MiraLor.WebServices;
using QuareFen.Telemetry;
using System;

namespace MiraLor.Controls.Dialogs.OneStep
{
    public class OneStepWizardDialogViewModel : WizardViewModel
    {
        /// <summary>
        /// These services are kept only to be handed to the step view models created in
        /// CreateStepViewModel.
        /// </summary>
        private readonly ICheckoutService checkoutService;
        private readonly IBrivoViaService brivoViaService;
        private readonly IUpgrader upgrader;
        private readonly IGA4Analytics ga4Analytics;
        private readonly ITrialAvailability trialAvailability;
        private readonly CartUpgrade cartUpgrade;
        private readonly IABTestGroup abTestGroup;
        private readonly ITelemetry telemetry;

        public OneStepWizardDialogViewModel(ICheckoutService checkoutService,
            IBrivoViaService brivoViaService,
            IUpgrader upgrader,
            IGA4Analytics ga4Analytics,
            ITrialAvailability trialAvailability,
            CartUpgrade cartUpgrade,
            IABTestGroup abTestGroup,
            ITelemetry telemetry)
        {
            this.checkoutService = checkoutService;
            this.brivoViaService = brivoViaService;
            this.upgrader = upgrader;
            this.ga4Analytics = ga4Analytics;
            this.trialAvailability = trialAvailability;
            this.cartUpgrade = cartUpgrade;
            this.abTestGroup = abTestGroup;
            this.telemetry = telemetry;
        }

        /// <summary>
        /// Any other parameters type leaves the wizard without a first step.
        /// </summary>
        public override void OnDialogOpened(IDialogParameters parameters)
        {
            if (parameters is OneStepDialogParameters dialogParams)
            {
                InitializeFirstStep("OneStepSelectPlan", dialogParams);
            }
        }

        /// <summary>
        /// Maps a step id to a new view model. Each receives this wizard as its first argument and
        /// null as its second. An id other than the six listed throws ArgumentException, so a new
        /// step needs a case here.
        /// </summary>
        protected override IWizardStep CreateStepViewModel(string stepId)
        {
            return stepId switch
            {
                "OneStepSelectPlan" => new SelectPlan.OneStepSelectPlanViewModel(this, null, checkoutService, brivoViaService, upgrader, ga4Analytics, trialAvailability, telemetry),
                "LicenseDuration" => new LicenseDuration.LicenseDurationViewModel(this, null, upgrader, ga4Analytics, trialAvailability, telemetry),
                "Upsell" => new Upsell.UpsellViewModel(this, null, upgrader, ga4Analytics, trialAvailability),
                "TrialFallback" => new TrialFallback.TrialFallbackViewModel(this, null, cartUpgrade, ga4Analytics, abTestGroup),
                "OneOffFallback" => new OneOffFallback.OneOffFalbackViewModel(this, null, ga4Analytics, abTestGroup, cartUpgrade),
                "Error" => new Error.ErrorViewModel(this, null),
                _ => throw new ArgumentException("Not supported Step")
            };
        }
    }
}
