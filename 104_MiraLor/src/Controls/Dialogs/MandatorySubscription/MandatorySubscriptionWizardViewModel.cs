using QuareFen.Framework.Wpf.DialogService;
using MiraLor.AppMode;
using MiraLor.BrivoVia.Upgrade;
using MiraLor.DialogServices;
using MiraLor.DialogServices.Parameters;

namespace MiraLor.Controls.Dialogs.MandatorySubscription
{
    /// <summary>
    /// The wizard a partner's user sees when the product needs a subscription: one step that
    /// activates a key or opens the premium offers. Its callers check the mode once it closes.
    /// </summary>
    public class MandatorySubscriptionWizardViewModel : WizardViewModel
    {
        public const string MandatorySubscriptionStep = "MandatorySubscription";

        private readonly IActivateKeyDialogService activateKeyDialogService;
        private readonly IUpgrader upgrader;
        private readonly IApplicationMode applicationMode;
        private string triggeredBy = MandatorySubscriptionStep;

        public MandatorySubscriptionWizardViewModel(IActivateKeyDialogService activateKeyDialogService, IUpgrader upgrader, IApplicationMode applicationMode)
        {
            this.activateKeyDialogService = activateKeyDialogService;
            this.upgrader = upgrader;
            this.applicationMode = applicationMode;
        }

        public override void OnDialogOpened(IDialogParameters parameters)
        {
            base.OnDialogOpened(parameters);

            if (parameters is MandatorySubscriptionDialogParameters subscriptionParameters)
            {
                triggeredBy = subscriptionParameters.TriggeredBy;
            }

            InitializeFirstStep(MandatorySubscriptionStep);
        }

        protected override IWizardStep CreateStepViewModel(string stepId)
        {
            return stepId switch
            {
                MandatorySubscriptionStep => new MandatorySubscriptionViewModel(this, activateKeyDialogService, upgrader, applicationMode, triggeredBy),
                _ => throw new System.ArgumentException($"Not supported step {stepId}"),
            };
        }
    }
}
