/*
 * Shows the step confirming that a trial has begun. It turns the trial length and unit passed from
 * the trial step into a localized message, and Continue finishes the wizard.
 */
using System;
using System.Windows.Input;
using MiraLor.Controls.Dialogs;
using QuareFen.Localization.Resources;
using Prism.Commands;
using Windows.Services.Store;
using MiraLor.Controls.Dialogs.DialogStepTransitions;
using MiraLor.Controls.Dialogs.TransitionArguments;

namespace MiraLor.WindowsStore.GoPremiumUWP.UwpTrial
{
    public class MicrosoftStoreTrialStartedViewModel : WizardStepViewModel
    {
        private uint trialPeriod;
        private DelegateCommand continueCommand;

        public MicrosoftStoreTrialStartedViewModel(IStepTransition stepTransition, string defaultNavigateBackStep) : base(stepTransition, defaultNavigateBackStep)
        {
            InitCommands();
        }

        public string TrialDescription { get; private set; }

        public override string Id => "TrialStarted";

        public ICommand ContinueCommand => continueCommand;

        public override void OnNavigatedTo(string navigateFrom, ITransitionArguments transitionArguments)
        {
            // Arguments of any other type, or null, leave TrialDescription and trialPeriod unset.
            if (transitionArguments is TrialStartedArguments trialStartedArguments)
            {
                // trialPeriod must be stored before GetTrialDescription runs, because the format
                // reads this field rather than a parameter. For example, period 1 with unit Month
                // fills the month string's placeholder with 1.
                trialPeriod = trialStartedArguments.TrialPeriod;
                TrialDescription = GetTrialDescription(trialStartedArguments.TrialDuration);
            }
        }

        /// <summary>
        /// Only Week and Month are handled. Day, Year and the other units throw an
        /// ArgumentException, which would surface from OnNavigatedTo.
        /// </summary>
        private string GetTrialDescription(StoreDurationUnit durationUnit)
        {
            string description;

            if (durationUnit == StoreDurationUnit.Week)
            {
                description = string.Format(SharedStrings.TrialStarted_Week, trialPeriod);
            }
            else if (durationUnit == StoreDurationUnit.Month)
            {
                description = string.Format(SharedStrings.TrialStarted_Month, trialPeriod);
            }
            else
            {
                throw new ArgumentException("Invalid duration unit");
            }

            return description;
        }

        private void Continue()
        {
            stepTransition.Finish();
        }

        private void InitCommands()
        {
            continueCommand = new DelegateCommand(Continue);
        }
    }
}
