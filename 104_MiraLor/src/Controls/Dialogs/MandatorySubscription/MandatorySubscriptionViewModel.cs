using System.Windows.Input;
using MiraLor.AppMode;
using MiraLor.BrivoVia.Upgrade;
using MiraLor.DialogServices;
using MiraLor.DialogServices.Parameters;
using MiraLor.Utils.Analytics;
using Prism.Commands;

namespace MiraLor.Controls.Dialogs.MandatorySubscription
{
    /// <summary>
    /// The mandatory subscription step: activate a subscription key or buy one. The wizard finishes
    /// once the product is premium; until then the user stays on this step.
    /// </summary>
    public class MandatorySubscriptionViewModel : WizardStepViewModel
    {
        private readonly IActivateKeyDialogService activateKeyDialogService;
        private readonly IUpgrader upgrader;
        private readonly IApplicationMode applicationMode;
        private readonly string triggeredBy;

        public MandatorySubscriptionViewModel(IStepTransition stepTransition, IActivateKeyDialogService activateKeyDialogService, IUpgrader upgrader, IApplicationMode applicationMode, string triggeredBy)
            : base(stepTransition)
        {
            this.activateKeyDialogService = activateKeyDialogService;
            this.upgrader = upgrader;
            this.applicationMode = applicationMode;
            this.triggeredBy = triggeredBy;

            ActivateKeyCommand = new DelegateCommand(ActivateKey);
            GoPremiumCommand = new DelegateCommand(GoPremium);
        }

        public override string Id => MandatorySubscriptionWizardViewModel.MandatorySubscriptionStep;

        public ICommand ActivateKeyCommand { get; }

        public ICommand GoPremiumCommand { get; }

        private void ActivateKey()
        {
            // Modal: returns once the key dialog has closed.
            activateKeyDialogService.ShowActivateWithKeyDialog(new ActivateKeyDialogParameters(triggeredBy));
            FinishIfPremium();
        }

        private async void GoPremium()
        {
            await upgrader.ShowPremiumOffers(false, triggeredBy, new GA4UserFlowData(triggeredBy, TriggeredBySource.auto));
            FinishIfPremium();
        }

        private void FinishIfPremium()
        {
            if (applicationMode.IsPremium)
            {
                stepTransition.Finish();
            }
        }
    }
}
