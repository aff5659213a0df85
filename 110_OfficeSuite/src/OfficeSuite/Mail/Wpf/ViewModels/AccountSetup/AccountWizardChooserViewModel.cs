/*
 * View model for the chooser step, where the user picks a mail provider. Choosing a provider
 * stores it in SelectedProvider and immediately calls the base Continue, so validation and the
 * step-change request follow directly from the pick. The command is enabled only for Google and
 * Microsoft.
 */
namespace OfficeSuite.Mail.Wpf.ViewModels.AccountSetup
{
    using GalaSoft.MvvmLight.CommandWpf;
    using OfficeSuite.Framework;
    using OfficeSuite.Framework.Wpf.Validation;
    using OfficeSuite.Mail.Common.Interfaces;
    using OfficeSuite.Mail.Core.Enums;
    using OfficeSuite.Mail.Core.ServiceInterfaces;
    using OfficeSuite.Mail.Wpf.Core;
    using OfficeSuite.Mail.Wpf.Extensions;

    public class AccountWizardChooserViewModel : AccountBaseViewModel<AccountWizardChooserViewModel>
    {
        private string emailAddress;

        public AccountWizardChooserViewModel(IMessageBroker messageBroker, 
            IDispatcher dispatcher, 
            IMailHostDataService accountSetupService, 
            string email, 
            ILogger logger, 
            IValidator validator,
            IAccountService accountService) : base(messageBroker, dispatcher, accountSetupService, logger, validator, accountService)
        {
            // Starts with SelectedProvider set to None, so nothing counts as chosen until the
            // command runs.
            ResetViewModel();

            // Only Google and Microsoft pass the can-execute check. None and every other provider
            // leave the command disabled.
            ProviderSelectedCommand = new RelayCommand<MailProvider>(OnSelectedCommand, mp => mp == MailProvider.Google || mp == MailProvider.Microsoft);

            // set email
            EmailAddress = email;
        }
        public string EmailAddress
        {
            get => emailAddress;

            set
            {
                if (value != emailAddress)
                {
                    emailAddress = value;
                    RaisePropertyChanged("EmailAddress");
                }
            }
        }

        public MailProvider SelectedProvider { get; private set; }
        public RelayCommand<MailProvider> ProviderSelectedCommand { get; private set; }

        protected override WizardView GetWizardViewStep()
        {
            return WizardView.Chooser;
        }

        /// <summary>
        /// Invoked when a provider is selected
        /// </summary>
        private void OnSelectedCommand(MailProvider param)
        {
            // Stored before Continue, so the value is already set when the step-change request is
            // sent. If validation fails, the value stays stored but no request goes out.
            SelectedProvider = param;

            Continue();
        }

        /// <summary>
        /// Resets the viewmodel
        /// </summary>
        private void ResetViewModel()
        {
            SelectedProvider = MailProvider.None;
        }
    }
}
