/*
 * Backs the Store trial banderol: its title, its button text and a command that opens the Go
 * Premium dialog. The constructor sets the title and action text once from the trial parameters,
 * then creates the command. IsBusy is the shared state that disables that command while the dialog
 * is being opened.
 */
using QuareFen.Localization.Resources;
using MiraLor.Banderols.UI;
using MiraLor.Utils.Analytics;
using MiraLor.WindowsStore.GoPremiumUWP;
using MiraLor.DialogServices;
using System;
using OfficeSuite;
using Prism.Commands;
using System.Windows.Input;
using MiraLor.AppMode;

namespace MiraLor.WindowsStore.Banderols.UwpTrialBanderol
{
    public class MicrosoftStoreTrialBanderolViewModel : BanderolViewModel
    {
        private readonly IDialogsService dialogsService;

        private bool isBusy;
        private string banderolTitle;
        private string actionText;

        private DelegateCommand startTrialCommand;

        public override string AutomationId => "UwpTrialBanderol";

        public string BanderolTitle
        {
            get { return banderolTitle; }

            private set { SetProperty(ref banderolTitle, value); }
        }

        public string ActionText
        {
            get { return actionText; }

            private set { SetProperty(ref actionText, value); }
        }

        /// <summary>
        /// The setter calls RaiseCanExecuteChanged on startTrialCommand, which exists only after
        /// InitCommands runs, so IsBusy must not be set earlier in construction.
        /// </summary>
        public bool IsBusy
        {
            get { return isBusy; }

            private set
            {
                SetProperty(ref isBusy, value);
                startTrialCommand.RaiseCanExecuteChanged();
            }
        }

        public ICommand StartTrialCommand => startTrialCommand;
        public IApplicationModeViewModel ApplicationMode { get; }

        public MicrosoftStoreTrialBanderolViewModel(uint trialPeriod, global::Windows.Services.Store.StoreDurationUnit trialPeriodUnit,
            bool hasTrialPeriod, IDialogsService dialogsService, IApplicationModeViewModel applicationMode)
        {
            this.dialogsService = dialogsService;
            ApplicationMode = applicationMode;

            SetBanderolTitle(trialPeriod, trialPeriodUnit, hasTrialPeriod);
            SetActionText(hasTrialPeriod);
            InitCommands();
        }

        /// <summary>
        /// With a trial, the title is a formatted free-trial string; for example, trialPeriod 7
        /// with Week formats FreeTrial_Week with 7. Any unit other than Week or Month throws
        /// ArgumentException, which aborts construction. Without a trial, the period values are
        /// ignored and the sign-in title is used.
        /// </summary>
        private void SetBanderolTitle(uint trialPeriod, global::Windows.Services.Store.StoreDurationUnit trialPeriodUnit, bool hasTrialPeriod)
        {
            if (hasTrialPeriod)
            {
                if (trialPeriodUnit == global::Windows.Services.Store.StoreDurationUnit.Week)
                    BanderolTitle = string.Format(SharedStrings.FreeTrial_Week, trialPeriod);
                else if (trialPeriodUnit == global::Windows.Services.Store.StoreDurationUnit.Month)
                    BanderolTitle = string.Format(SharedStrings.FreeTrial_Month, trialPeriod);
                else
                    throw new ArgumentException("Invalid duration unit");
            }
            else
            {
                BanderolTitle = SharedStrings.AccountSignInTitle;
            }
        }

        /// <summary>
        /// The action text matches the title choice: start-trial wording when a trial exists,
        /// upgrade-now wording otherwise.
        /// </summary>
        private void SetActionText(bool hasTrialPeriod)
        {
            if (hasTrialPeriod)
                ActionText = SharedStrings.StartTrialButton;
            else
                ActionText = SharedStrings.ActivationViewUpgradeNow;
        }

        private void InitCommands() => startTrialCommand = new DelegateCommand(StartTrial, CanExecuteStartTrial);

        /// <summary>
        /// IsBusy covers only the ShowUwpGoPremiumDialog call, and the finally clears it even if
        /// that call throws, so the command cannot stay disabled. The parameters tag the flow as
        /// coming from the banderol.
        /// </summary>
        private void StartTrial()
        {
            IsBusy = true;
            try
            {
                var parameter = new MicrosoftStoreGoPremiumParameters("Banderol", new GA4UserFlowData("Comparison table", TriggeredBySource.banderol));
                dialogsService.ShowUwpGoPremiumDialog(parameter);
            }
            finally
            {
                IsBusy = false;
            }
        }

        private bool CanExecuteStartTrial() => !IsBusy;
    }
}
