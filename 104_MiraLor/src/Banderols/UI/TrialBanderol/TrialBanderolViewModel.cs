/*
 * Drives a trial-offer banderol. The constructor reads the current trial availability, formats the
 * offer text from the trial period, and then keeps availability up to date through the
 * availability-changed event. StartTrialCommand passes control to the upgrader's go-premium
 * command, and IsBusy disables the command while that call runs.
 */
using System;
using System.Windows.Input;
using QuareFen.Localization.Resources;
using MiraLor.Controls.Dialogs.Trial.TrialAvailability;
using MiraLor.BrivoVia.Upgrade;
using MiraLor.Utils.Analytics;
using Prism.Commands;

namespace MiraLor.Banderols.UI.TrialBanderol
{
    public class TrialBanderolViewModel : BanderolViewModel
    {
        private bool isBusy;
        private DelegateCommand startTrialCommand;

        private ITrialAvailability trialAvailability;
        private IUpgrader upgrader;

        public TrialBanderolViewModel(ITrialAvailability trialAvailability, int trialPeriod, IUpgrader upgrader)
        {
            this.trialAvailability = trialAvailability;
            this.upgrader = upgrader;

            IsTrialAvailable = trialAvailability.IsTrialAvailable;
            TrialMessage = String.Format(SharedStrings.TryOneMonthFreeTrial, trialPeriod);

            trialAvailability.TrialAvailabilityChanged += TrialAvailability_TrialAvailabilityChanged;

            // This must run before anything assigns IsBusy, because the IsBusy setter calls
            // RaiseCanExecuteChanged on the command created here.
            InitCommands();
        }

        public bool IsTrialAvailable { get; private set; }
        public ICommand StartTrialCommand
        {
            get { return startTrialCommand; }
        }
        public string TrialMessage { get; }
        public bool IsBusy
        {
            get
            {
                return isBusy;
            }
            private set
            {
                SetProperty(ref isBusy, value);
                // Makes bound controls re-check the !IsBusy predicate, so the command turns off
                // when StartTrial begins and turns back on when it ends.
                startTrialCommand.RaiseCanExecuteChanged();
            }
        }

        private void InitCommands()
        {
            startTrialCommand = new DelegateCommand(StartTrial, () => !IsBusy);
        }

        private void StartTrial()
        {
            try
            {
                IsBusy = true;
                upgrader.GoPremiumCommand.Execute(TriggeredBySource.FreeTrialFeature);
            }
            finally
            {
                // This runs even if Execute throws, so the command is never left disabled; the
                // busy flag covers only the synchronous part of Execute.
                IsBusy = false;
            }
        }

        private void TrialAvailability_TrialAvailabilityChanged(object sender, EventArgs e)
        {
            IsTrialAvailable = trialAvailability.IsTrialAvailable;
            // Raised by hand because the auto-property setter sends no change notification of its
            // own.
            RaisePropertyChanged(nameof(IsTrialAvailable));
        }
    }
}
