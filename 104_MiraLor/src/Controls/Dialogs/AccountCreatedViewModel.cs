using System.Windows.Input;
using MiraLor.Controls.Dialogs.DialogStepTransitions;
using MiraLor.Controls.Dialogs.TransitionArguments;
using MiraLor.Partners;
using Prism.Commands;
using QuareFen.BrivoVia;

namespace MiraLor.Controls.Dialogs
{
    /// <summary>
    /// Last step of a sign-up or sign-in that linked a purchase: names the account the user is now
    /// signed in with and closes the wizard.
    /// </summary>
    public class AccountCreatedViewModel : WizardStepViewModel
    {
        private readonly IBrivoViaService brivoVia;
        private string currentAlias;

        public AccountCreatedViewModel(IStepTransition stepTransition, string defaultNavigateBackStep, IPartnerProvider partnerProvider, IBrivoViaService brivoVia)
            : base(stepTransition, defaultNavigateBackStep)
        {
            this.brivoVia = brivoVia;
            CloseCommand = new DelegateCommand(() => this.stepTransition.Finish());
        }

        public override string Id => "AccountCreatedSuccessfully";

        public string CurrentAlias
        {
            get => currentAlias;
            private set => SetProperty(ref currentAlias, value);
        }

        public ICommand CloseCommand { get; }

        /// <summary>
        /// The alias comes with the transition; without one it is the signed-in user's.
        /// </summary>
        public override void OnNavigatedTo(string navigateFrom, ITransitionArguments transitionArguments)
        {
            CurrentAlias = transitionArguments is ProfileContext profileContext
                ? profileContext.Alias
                : brivoVia.User?.CurrentAlias;
        }
    }
}
