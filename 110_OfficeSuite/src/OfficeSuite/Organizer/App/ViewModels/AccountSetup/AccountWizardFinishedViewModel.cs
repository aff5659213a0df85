/*
 * Last wizard screen: it shows the email of the added account and sends a forward change-step
 * request for the final setup view when the user continues. CanGoToInbox decides whether
 * continuing is allowed and also serves as the command's can-execute test.
 */
namespace OfficeSuite.Organizer.App.ViewModels.AccountSetup
{
    using GalaSoft.MvvmLight;
    using GalaSoft.MvvmLight.CommandWpf;
    using GalaSoft.MvvmLight.Messaging;
    using OfficeSuite.Organizer.App.Messages;
    using OfficeSuite.Organizer.Wpf.Core;
    using OfficeSuite.Organizer.Wpf.Extensions;

    public class AccountWizardFinishedViewModel : ViewModelBase
    {
        readonly string email;

        public AccountWizardFinishedViewModel(IMessageBroker messageBroker, string email)
        {
            this.email = email;
            this.MessengerInstance = messageBroker;
            this.OnContinueCommand = new RelayCommand(OnContinue, CanExecute);
        }

        /// <summary>
        /// Starts true, so the continue command is enabled until something turns the flag off.
        /// </summary>
        bool canGoToInbox = true;
        public bool CanGoToInbox
        {
            get { return canGoToInbox; }
            set
            {
                if (value != canGoToInbox)
                {
                    canGoToInbox = value;
                    this.RaisePropertyChanged("CanGoToInbox");
                    // Tells the command to requery its can-execute test, so a bound button follows
                    // the new value at once.
                    this.OnContinueCommand.RaiseCanExecuteChanged();
                }
            }
        }

        public RelayCommand OnContinueCommand { get; set; }

        public string Email
        {
            get
            {
                return email;
            }
        }

        protected void OnContinue()
        {
            MessengerInstance.Send(new AccountWizardChangeStepRequest()
            {
                WizardStep = WizardView.FinalSetupView,
                IsNext = true
            });
        }

        bool CanExecute()
        {
            return CanGoToInbox;
        }
    }
}
