/*
 * Wizard step for a user who is already signed in: it exposes the user's name and alias and two
 * commands. Continue moves to SetupSyncFolder, and SwitchAccount tracks an analytics event and
 * then returns to SelectLogin. Both commands only call GoToState on the transition passed in.
 */
using System.Windows.Input;
using MiraLor.Controls.Dialogs;
using MiraLor.Utils.Analytics;
using Prism.Commands;

namespace SynchronizerApp.Windows.Login.ViewModels
{
    public class SwitchAccountViewModel : WizardStepViewModel
    {
        private readonly IAnalytics analytics;

        public SwitchAccountViewModel(IStepTransition stepTransition, string defaultNavigateBackStep, string userAlias,
            string userName, IAnalytics analitics)
            : base(stepTransition, defaultNavigateBackStep)
        {
            // The parameter spelled analitics fills the analytics field, which only SwitchAccount
            // uses.
            analytics = analitics;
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
            analytics.TrackDriveSwitchAccount();
            stepTransition.GoToState("SelectLogin");
        }

        private void Continue()
        {
            stepTransition.GoToState("SetupSyncFolder");
        }
    }
}
