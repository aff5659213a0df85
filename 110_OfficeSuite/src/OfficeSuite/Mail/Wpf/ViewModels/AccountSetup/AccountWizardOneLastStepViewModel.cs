/*
 * View model for the step that collects a display name and an email address. Those fields are
 * checked by the IOneLastStepValidator handed to the base class. The base Continue validates them
 * and sends a forward request tagged OneLastStep. ResetValidation drops the current errors without
 * re-running the rules, and the next Continue applies them again.
 */
namespace OfficeSuite.Mail.Wpf.ViewModels.AccountSetup
{
    #region usings

    using GalaSoft.MvvmLight.CommandWpf;
    using OfficeSuite.Framework;
    using OfficeSuite.Framework.Wpf.Validation;
    using OfficeSuite.Mail.Common.Interfaces;
    using OfficeSuite.Mail.Core.ServiceInterfaces;
    using OfficeSuite.Mail.Wpf.Core;
    using OfficeSuite.Mail.Wpf.Extensions;

    #endregion

    public class AccountWizardOneLastStepViewModel : AccountBaseViewModel<AccountWizardOneLastStepViewModel>
    {

        public AccountWizardOneLastStepViewModel(IMessageBroker messageBroker,
            IDispatcher dispatcher,
            IMailHostDataService accountSetupService,
            ILogger logger,
            IOneLastStepValidator validator,
            IAccountService accountService)
            : base(messageBroker, dispatcher, accountSetupService, logger, validator, accountService)
        {
        }

        private string displayName;
        public string DisplayName
        {
            get => displayName;

            set
            {
                // Notifies only on a real change, so assigning the same name again raises nothing.
                if (value != displayName)
                {
                    displayName = value;
                    RaisePropertyChanged("DisplayName");
                }
            }
        }

        private string emailAddress;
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

        protected override WizardView GetWizardViewStep()
        {
            return WizardView.OneLastStep;
        }

        private void ResetViewModel()
        {
            DisplayName = string.Empty;
            EmailAddress = string.Empty;
        }

        /// <summary>
        /// Clears the displayed errors only. The fields keep their values, and HasErrors stays
        /// false until the rules are applied again.
        /// </summary>
        public void ResetValidation()
        {
            ClearErrors();
        }
    }
}
