/*
 * First wizard step, where the user picks an account provider. Choosing one stores it and
 * immediately runs the base Continue, which validates and then sends a forward request tagged with
 * the chooser view. The provider command can execute only for Imap and Exchange, so any other
 * value, including Unknown, cannot trigger it. SelectedProvider stays Unknown until a choice is
 * made.
 */
namespace OfficeSuite.Organizer.App.ViewModels.AccountSetup
{
    using GalaSoft.MvvmLight.CommandWpf;
    using OfficeSuite.Framework;
    using OfficeSuite.Framework.Wpf.Validation;
    using OfficeSuite.Mail.Core.ServiceInterfaces;
    using OfficeSuite.Organizer.App.Messages;
    using OfficeSuite.Organizer.Common.Interfaces;
    using OfficeSuite.Organizer.Core.Enums;
    using OfficeSuite.Organizer.Shell.Setup;
    using OfficeSuite.Organizer.Wpf.Core;
    using OfficeSuite.Organizer.Wpf.Extensions;

    public class AccountWizardChooserViewModel : AccountBaseViewModel<AccountWizardChooserViewModel>
    {
        string emailAddress;

        public AccountWizardChooserViewModel(
            IMessageBroker messageBroker, 
            IDispatcher dispatcher,
            IAccountHostDataProvider accountHostDataProvider, 
            string email,
            ILogger logger,
            IValidator validator,
            IAccountService accountService) 
            : base(messageBroker, dispatcher, accountHostDataProvider, logger, validator, accountService)
        {
            // Puts SelectedProvider at Unknown so that no provider is reported before the user
            // picks one.
            this.ResetViewModel();

            // The can-execute test rejects every provider except Imap and Exchange.
            this.ProviderSelectedCommand = new RelayCommand<AccountProvider>(this.OnSelectedCommand,
                    mp => mp == AccountProvider.Imap || mp == AccountProvider.Exchange);

            this.EmailAddress = email;
        }
            
        public string EmailAddress
        {
            get
            {
                return emailAddress;
            }
            set
            {
                if (value != emailAddress)
                {
                    emailAddress = value;
                    this.RaisePropertyChanged("EmailAddress");
                }
            }
        }

        public AccountProvider SelectedProvider { get; private set; }

        public RelayCommand<AccountProvider> ProviderSelectedCommand { get; private set; }
   

        protected override WizardView GetWizardViewStep()
        {
            return WizardView.AccountWizardChooser;
        }

        /// <summary>
        /// The provider is stored before Continue runs, so it is already set when the change-step
        /// request goes out. Continue still validates and may send nothing.
        /// </summary>
        private void OnSelectedCommand(AccountProvider param)
        {
            this.SelectedProvider = param;
            Continue();
        }

        private void ResetViewModel()
        {
            this.SelectedProvider = AccountProvider.Unknown;
        }
    }
}
