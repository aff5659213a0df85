/*
 * Backs the account wizard's welcome step, holding the display name, email address and a flag for
 * manual setup. Each setter ignores unchanged values and otherwise raises PropertyChanged, so
 * bindings refresh only on real changes. The base class receives the IWelcomeValidator, whose
 * rules read EmailAddress from this type. The next wizard view reported is always
 * IncomingSettings.
 */
using System.Net.Mail;
using OfficeSuite.Framework;
using OfficeSuite.Framework.Wpf.Validation;
using OfficeSuite.Mail.Common.Dto;
using OfficeSuite.Mail.Common.Enums;
using OfficeSuite.Mail.Core;
using OfficeSuite.Mail.Core.ServiceInterfaces;
using OfficeSuite.Organizer.Common.Interfaces;
using OfficeSuite.Organizer.Core.Data;
using OfficeSuite.Organizer.Shell.Setup;
using OfficeSuite.Organizer.Wpf.Core;
using OfficeSuite.Organizer.Wpf.Extensions;

namespace OfficeSuite.Organizer.App.ViewModels.AccountSetup
{
    public class AccountWizardWelcomeViewModel : AccountBaseViewModel<AccountWizardWelcomeViewModel>
    {
        private string displayName;
        private string emailAddress;
        private bool isSetupManuallySelected;
        public AccountWizardWelcomeViewModel(IMessageBroker messageBroker, IDispatcher dispatcher,
            IAccountHostDataProvider accountSetupService, ILogger logger, IWelcomeValidator validator, IAccountService accountService) :
            base(messageBroker, dispatcher, accountSetupService, logger, validator, accountService)
        {

        }


        public string DisplayName
        {
            get { return displayName; }
            set
            {
                // Strings compare by value, so assigning an equal string raises nothing; null and
                // empty differ, so going from null to empty does notify.
                if (value == displayName)
                {
                    return;
                }
                displayName = value;
                RaisePropertyChanged(() => DisplayName);
            }
        }

        public string EmailAddress
        {
            get { return emailAddress; }
            set
            {
                if (value == emailAddress)
                {
                    return;
                }
                emailAddress = value;
                RaisePropertyChanged(() => EmailAddress);
            }
        }

        public bool IsSetupManuallySelected
        {
            get
            {
                return isSetupManuallySelected;
            }
            set
            {
                // Same change-only notification as the string properties: setting the current
                // value again raises no event.
                if (isSetupManuallySelected != value)
                {
                    isSetupManuallySelected = value;
                    RaisePropertyChanged(() => IsSetupManuallySelected);
                }
            }
        }

        /// <summary>
        /// Returns IncomingSettings whatever IsSetupManuallySelected holds.
        /// </summary>
        protected override WizardView GetWizardViewStep()
        {
            return WizardView.IncomingSettings;
        }

        /// <summary>
        /// Sets both fields to empty rather than null, so each setter notifies whenever the field
        /// held anything else, null included.
        /// </summary>
        private void ResetViewModel()
        {
            DisplayName = string.Empty;
            EmailAddress = string.Empty;
        }
        /// <summary>
        /// Clears only the errors held by the base validation; DisplayName and EmailAddress keep
        /// their values.
        /// </summary>
        public void ResetValidation()
        {
            ClearErrors();
        }
    }
}
