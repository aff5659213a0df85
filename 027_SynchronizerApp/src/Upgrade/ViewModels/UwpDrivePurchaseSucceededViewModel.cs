/*
 * Final wizard step after a successful purchase: it shows the alias handed over by the previous
 * step and finishes the wizard when its close command runs.
 */
using System.Windows.Input;
using Prism.Commands;
using MiraLor.Controls.Dialogs;
using MiraLor.Controls.Dialogs.DialogStepTransitions;
using MiraLor.Controls.Dialogs.TransitionArguments;

namespace SynchronizerApp.Upgrade.ViewModels
{
    public class UwpDrivePurchaseSucceededViewModel : WizardStepViewModel
    {
        public UwpDrivePurchaseSucceededViewModel(IStepTransition stepTransition, string defaultNavigateBackStep)
            : base(stepTransition, defaultNavigateBackStep)
        {
            CloseCommand = new DelegateCommand(Close);
        }

        public override string Id => "UwpPurchaseSucceeded";

        public ICommand CloseCommand { get; }

        public string CurrentAlias { get; set; }

        public override void OnNavigatedTo(string navigateFrom, ITransitionArguments transitionArguments)
        {
            // transitionArguments must be a ProfileContext, as Upgrade passes. Any other type
            // throws InvalidCastException, and null throws NullReferenceException.
            CurrentAlias = ((ProfileContext)transitionArguments).Alias;
        }

        private void Close()
        {
            stepTransition.Finish();
        }
    }
}
