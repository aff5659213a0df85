using System;
using System.Windows.Input;
using MiraLor.Controls.Dialogs.DialogStepTransitions;
using MiraLor.Help;
using Prism.Commands;
using QuareFen.Core.Contracts.Interfaces;

namespace MiraLor.Controls.Dialogs.Login.AssociateSubscription
{
    /// <summary>
    /// Wizard step shown when a store purchase succeeded but could not be tied to the signed-in
    /// account: it names the account and opens the help center to contact support.
    /// </summary>
    public class AssociateSubscriptionFailedViewModel : WizardStepViewModel
    {
        private readonly ILogger logger;
        private readonly HelpCenter helpCenter;
        private string currentAlias;

        public AssociateSubscriptionFailedViewModel(IStepTransition stepTransition, string defaultNavigateBackStep, ILogger logger, HelpCenter helpCenter)
            : base(stepTransition, defaultNavigateBackStep)
        {
            this.logger = logger;
            this.helpCenter = helpCenter;
            ContactSupportCommand = new DelegateCommand(ContactSupport);
        }

        public override string Id => "AssociateSubscriptionFailed";

        public string CurrentAlias
        {
            get => currentAlias;
            private set => SetProperty(ref currentAlias, value);
        }

        public ICommand ContactSupportCommand { get; }

        public override void OnNavigatedTo(string navigateFrom, ITransitionArguments transitionArguments)
        {
            if (transitionArguments is AssociationResultArguments association)
            {
                CurrentAlias = association.ProfileAlias;
            }
        }

        private async void ContactSupport()
        {
            try
            {
                await helpCenter.Open();
            }
            catch (Exception e)
            {
                logger.LogError($"Failed to open Contact Support: {e}");
            }
        }
    }
}
