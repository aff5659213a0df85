/*
 * A wizard step view model whose only command, CloseCommand, calls the step transition's Finish.
 */
using Prism.Commands;
using System.Windows.Input;
using MiraLor.Controls.Dialogs.DialogStepTransitions;

namespace MiraLor.Controls.Dialogs.OneStep.Error
{
    public class ErrorViewModel : WizardStepViewModel
    {
        public ErrorViewModel(IStepTransition stepTransition, string defaultNavigateBackStep)
            : base(stepTransition, defaultNavigateBackStep)
        {
            CloseCommand = new DelegateCommand(Close);
        }

        /// <summary>
        /// This is the state name LicenseDurationViewModel passes to GoToState when its setup
        /// fails.
        /// </summary>
        public override string Id => "Error";

        public ICommand CloseCommand { get; }

        private void Close()
        {
            stepTransition.Finish();
        }
    }
}
