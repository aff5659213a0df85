/*
 * Wizard step shown when checkout reports an already active subscription; its close command simply
 * finishes the wizard through the base step.
 */
using System.Windows.Input;
using Prism.Commands;

namespace MiraLor.Controls.Dialogs.Payment.ActiveSubscription;

public class ActiveSubscriptionViewModel(IStepTransition stepTransition, string defaultNavigateBackStep)
    : WizardStepViewModel(stepTransition, defaultNavigateBackStep)
{
    public override string Id => "ActiveSubscription";

    public ICommand CloseCommand => new DelegateCommand(Close);
    private void Close() => Finish();
}
