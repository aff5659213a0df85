/*
 * Runs the wizard step shown when a store purchase succeeded but saving the payment did not. It
 * takes the account alias from the ProfileContext passed on navigation and lets the user open the
 * help center.
 */
using MiraLor.Controls.Dialogs;
using MiraLor.Controls.Dialogs.DialogStepTransitions;
using MiraLor.Controls.Dialogs.TransitionArguments;
using Prism.Commands;
using System;
using System.Windows.Input;
using MiraLor.Help;
using QuareFen.Core.Contracts.Interfaces;

namespace SynchronizerApp.Upgrade.ViewModels
{
    public class UwpDriveAssociateSubscriptionFailedViewModel : WizardStepViewModel
    {
        private readonly HelpCenter helpCenter;
        private DelegateCommand contactSupportCommand;
        private ILogger logger;

        public UwpDriveAssociateSubscriptionFailedViewModel(IStepTransition stepTransition,
            string defaultNavigateBackStep, ILogger logger, HelpCenter helpCenter)
            : base(stepTransition, defaultNavigateBackStep)
        {
            this.logger = logger;
            this.helpCenter = helpCenter;

            InitCommands();
        }

        /// <summary>
        /// Matches the state name that the simple-sell step navigates to after a failed payment
        /// save.
        /// </summary>
        public override string Id => "AssociateSubscriptionFailed";

        public string CurrentAlias { get; set; }
        public ICommand ContactSupportCommand => contactSupportCommand;

        public override void OnNavigatedTo(string navigateFrom, ITransitionArguments transitionArguments)
        {
            // transitionArguments must be a ProfileContext; another type throws
            // InvalidCastException, and null throws NullReferenceException.
            CurrentAlias = ((ProfileContext)transitionArguments).Alias;
        }

        private void InitCommands()
        {
            contactSupportCommand = new DelegateCommand(ContactSupport);
        }

        /// <summary>
        /// Because this is async void, errors from Open are caught and logged here. The step stays
        /// open afterwards.
        /// </summary>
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
