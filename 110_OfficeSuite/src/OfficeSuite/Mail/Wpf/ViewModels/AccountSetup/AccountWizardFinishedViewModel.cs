/*
 * View model for the final wizard page. It shows the configured email address, and its continue
 * command sends a forward step request tagged Finished. The command is enabled only while
 * CanGoToInbox is true. It has no validation.
 */
namespace OfficeSuite.Mail.Wpf.ViewModels.AccountSetup
{
    using GalaSoft.MvvmLight;
    using GalaSoft.MvvmLight.CommandWpf;

    using OfficeSuite.Framework.Wpf.Extensions;
    using OfficeSuite.Mail.Wpf.Core;
    using OfficeSuite.Mail.Wpf.Extensions;
    using OfficeSuite.Mail.Wpf.Messages;

    public class AccountWizardFinishedViewModel : ViewModelBase
    {
        private readonly string email;

        /// <summary>
        /// Starts true, so the continue command is enabled from the start.
        /// </summary>
        private bool canGoToInbox = true;

        public AccountWizardFinishedViewModel(IMessageBroker messageBroker, string email)
        {
            this.email = email;

            MessengerInstance = messageBroker;

            // CanExecute just mirrors CanGoToInbox.
            OnContinueCommand = new RelayCommand(OnContinue, CanExecute);
        }

        public bool CanGoToInbox
        {
            get => canGoToInbox;

            set
            {
                if (value != canGoToInbox)
                {
                    canGoToInbox = value;
                    RaisePropertyChanged("CanGoToInbox");
                    // Notifies bound controls to re-query CanExecute, so the button enables or
                    // disables as soon as the flag actually changes.
                    OnContinueCommand.RaiseCanExecuteChanged();
                }
            }
        }

        public RelayCommand OnContinueCommand { get; set; }

        public string Email => email;

        protected void OnContinue()
        {
            MessengerInstance.Send(new AccountWizardChangeStepRequest { WizardStep = WizardView.Finished, IsNext = true });
        }

        private bool CanExecute()
        {
            return CanGoToInbox;
        }
    }
}
