/*
 * Trial wizard step inviting the user to start a trial, with a title built from the trial length.
 * Its start command records an analytics event and leaves the wizard with true. Closing the wizard
 * from this step records a separate analytics event.
 */
using System.Windows.Input;
using MiraLor.Utils.Analytics;
using OfficeSuite.Localization;
using Prism.Commands;

namespace MiraLor.Controls.Dialogs
{
    public class StartTrialViewModel : TrialStepViewModel
    {
        private string startTrialDialogTitle;
        private DelegateCommand _startTrialCommand;
        
        public StartTrialViewModel(IStepTransition stepTransition, string defaultNavigateBackStep, int trialDays) : 
            base(stepTransition, defaultNavigateBackStep)
        {
            // The trialDays value fills the {0} slot of the localized format string.
            StartTrialDialogTitle = string.Format(LocalizersRegistry.Localize("StartTrialDialogTitle"), trialDays);

            // Must run in the constructor so StartTrialCommand is non-null before a view binds to
            // it.
            InitCommands();
        }
        
        public override string Id { get { return "StartTrial"; } }

        public string StartTrialDialogTitle
        {
            get
            {
                return startTrialDialogTitle;
            }
            private set
            {
                SetProperty(ref startTrialDialogTitle, value);
            }
        }

        public ICommand StartTrialCommand
        {
            get
            {
                return _startTrialCommand;
            }
        }

        /// <summary>
        /// Only the analytics event is recorded here; no navigation is done.
        /// </summary>
        public override void OnWizardExplicitClose()
        {
            MSAnalytics.TrackEvent("CloseStartTrialDialog", "TrialDialog");
        }

        private void InitCommands()
        {
            _startTrialCommand = new DelegateCommand(StartTrial);
        }

        private void StartTrial()
        {
            MSAnalytics.TrackEvent("StartTrialButtonClicked", "TrialDialog");
            // Leaves the wizard with true, which marks this as a start-trial exit rather than a
            // cancel.
            _stepTransition.Exit(true);
        }
    }
}
