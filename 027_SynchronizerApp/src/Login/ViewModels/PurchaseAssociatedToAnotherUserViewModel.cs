/*
 * Wizard step shown when a purchase is linked to a different user. On arrival it takes that user's
 * id from the transition arguments, and its ContinueCommand ends the whole wizard rather than
 * moving to another step.
 */
using MiraLor.Controls.Dialogs;
using MiraLor.Controls.Dialogs.DialogStepTransitions;
using MiraLor.Controls.Dialogs.Login.AssociateSubscription;
using System.Windows.Input;

namespace SynchronizerApp.Login.ViewModels
{
    public class PurchaseAssociatedToAnotherUserViewModel : WizardStepViewModel
    {
        public PurchaseAssociatedToAnotherUserViewModel(
            IStepTransition stepTransition,
            string defaultNavigateBackStep)
            : base(stepTransition, defaultNavigateBackStep)
        {
            this.ContinueCommand = new Prism.Commands.DelegateCommand(Continue);
        }

        public override string Id => "PurchaseAssociatedToAnotherUser";

        public string AnotherUser { get; private set; }

        public ICommand ContinueCommand { get; }

        public override void OnNavigatedTo(string navigateFrom, ITransitionArguments transitionArguments)
        {
            // Other argument types, or null, leave AnotherUser unchanged, so it keeps the value
            // from an earlier visit or stays null.
            if (transitionArguments is AssociationResultArguments paymentTransitionArguments)
            {
                this.AnotherUser = paymentTransitionArguments.SavePaymentResult.AnotherUserId;
            }
        }

        private void Continue()
        {
            // Finish closes the wizard; no further step is chosen from here.
            this.stepTransition.Finish();
        }
    }
}
