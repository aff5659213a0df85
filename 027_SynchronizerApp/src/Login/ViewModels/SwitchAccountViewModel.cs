/*
 * Wizard step that shows the signed-in user's name and alias and offers two choices: Continue
 * moves to the sync folder step, and SwitchAccount goes back to the sign-in step.
 */
using MiraLor.Controls.Dialogs;
using MiraLor.Controls.Dialogs.DialogStepTransitions;
using Prism.Commands;
using System.Windows.Input;

namespace SynchronizerApp.Login.ViewModels;

public class SwitchAccountViewModel : WizardStepViewModel
{
    /// <summary>
    /// Name and alias are stored once at construction and never refreshed, so they reflect the user
    /// at the time the step was built.
    /// </summary>
    public SwitchAccountViewModel(IStepTransition stepTransition, string defaultNavigateBackStep, string userAlias, string userName)
        : base(stepTransition, defaultNavigateBackStep)
    {
        UserName = userName;
        UserAlias = userAlias;

        ContinueCommand = new DelegateCommand(Continue);
        SwitchAccountCommand = new DelegateCommand(SwitchAccount);
    }

    public string UserName { get; }

    public string UserAlias { get; }

    public ICommand ContinueCommand { get; }

    public ICommand SwitchAccountCommand { get; }

    public override string Id => "SwitchAccount";

    private void SwitchAccount()
    {
        stepTransition.GoToState("SelectLogin");
    }

    private void Continue()
    {
        stepTransition.GoToState("SetupSyncFolder");
    }
}
