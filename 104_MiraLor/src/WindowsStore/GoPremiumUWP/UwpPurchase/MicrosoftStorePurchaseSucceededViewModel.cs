/*
 * Shows the confirmation step after a store purchase and decides where Continue leads. On arrival
 * it reads optional association results to set the linked-account flag and the alias. Continue
 * finishes the wizard unless a save-payment result exists with a status other than "ok". In that
 * case it moves to AssociateSubscriptionFailed and passes along the same arguments.
 */
using System.Windows.Input;
using MiraLor.Controls.Dialogs;
using MiraLor.Controls.Dialogs.DialogStepTransitions;
using MiraLor.Controls.Dialogs.Login.AssociateSubscription;
using Prism.Commands;

namespace MiraLor.WindowsStore.GoPremiumUWP.UwpPurchase
{
    public class MicrosoftStorePurchaseSucceededViewModel : WizardStepViewModel
    {
        private DelegateCommand continueCommand;

        public MicrosoftStorePurchaseSucceededViewModel(IStepTransition stepTransition, string defaultNavigateBackStep) : base(stepTransition, defaultNavigateBackStep)
        {
            InitCommands();
        }

        public override string Id => "UwpPurchaseSucceeded";

        public string PurchaseMessage { get; private set; }

        public bool IsSubscriptionLinkedToAccount { get; private set; }

        public string CurrentAlias { get; set; }

        public ICommand ContinueCommand => continueCommand;

        internal AssociationResultArguments AssociationResult { get; private set; }

        public override void OnNavigatedTo(string navigateFrom, ITransitionArguments transitionArguments)
        {
            // Arguments of any other type, or null, leave AssociationResult null, which Continue
            // treats as success.
            AssociationResult = transitionArguments as AssociationResultArguments;

            CurrentAlias = AssociationResult?.ProfileAlias;

            // The account counts as linked only when the save-payment status is "ok" and the alias
            // has visible text. Missing arguments give false.
            IsSubscriptionLinkedToAccount = AssociationResult?.SavePaymentResult?.Status == "ok" && !string.IsNullOrWhiteSpace(CurrentAlias);
        }

        private void Continue()
        {
            // Missing arguments or a missing save-payment result count as success here. The
            // failure step is reached only when a status other than "ok" is reported.
            if (AssociationResult == null || AssociationResult?.SavePaymentResult == null || AssociationResult.SavePaymentResult.Status == "ok")
            {
                stepTransition.Finish();
            }
            else
            {
                stepTransition.GoToState("AssociateSubscriptionFailed", AssociationResult);
            }
        }

        private void InitCommands()
        {
            continueCommand = new DelegateCommand(Continue);
        }
    }
}
