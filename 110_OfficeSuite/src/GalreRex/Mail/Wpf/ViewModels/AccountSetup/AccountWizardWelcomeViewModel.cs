/*
 * Holds the wizard's first step: the display name, the email address and whether manual setup was
 * chosen. Each setter raises a change notification only when the value really changes. The
 * IWelcomeValidator passed to the base checks EmailAddress, and ResetValidation clears its errors
 * through the base's ClearErrors.
 */
using GalreRex.Mail.Common.Interfaces;
using GalreRex.Mail.Core.ServiceInterfaces;
using GalreRex.Mail.Wpf.Extensions;
using GalreRex.Framework;
using GalreRex.Framework.Wpf.Validation;
using GalreRex.Mail.Core;
using GalreRex.Mail.Wpf.Core;

namespace GalreRex.Mail.Wpf.ViewModels.AccountSetup
{
    public class AccountWizardWelcomeViewModel : AccountBaseViewModel<AccountWizardWelcomeViewModel>
    {
        private string displayName;
        private string emailAddress;
        private bool isSetupManuallySelected;

        public AccountWizardWelcomeViewModel(IMessageBroker messageBroker, IDispatcher dispatcher,
            IMailHostDataService accountSetupService, ILogger logger, IWelcomeValidator validator,
            IAccountService accountService) :
            base(messageBroker, dispatcher, accountSetupService, logger, validator, accountService)
        {
        }

        /// <summary>
        /// The notifications use literal property names, so a renamed property must also have its
        /// string updated or bindings will not refresh.
        /// </summary>
        public string DisplayName
        {
            get { return displayName; }
            set
            {
                if (value != displayName)
                {
                    displayName = value;
                    RaisePropertyChanged("DisplayName");
                }
            }
        }

        public string EmailAddress
        {
            get { return emailAddress; }
            set
            {
                if (value != emailAddress)
                {
                    emailAddress = value;
                    RaisePropertyChanged("EmailAddress");
                }
            }
        }

        public bool IsSetupManuallySelected
        {
            get { return isSetupManuallySelected; }
            set
            {
                if (isSetupManuallySelected != value)
                {
                    isSetupManuallySelected = value;
                    RaisePropertyChanged("IsSetupManuallySelected");
                }
            }
        }

        /// <summary>
        /// Identifies this view model to the base as the Welcome step.
        /// </summary>
        protected override WizardView GetWizardViewStep()
        {
            return WizardView.Welcome;
        }

        private void ResetViewModel()
        {
            DisplayName = string.Empty;
            EmailAddress = string.Empty;
        }

        /// <summary>
        /// Clears only validation errors; the field values are left unchanged.
        /// </summary>
        public void ResetValidation()
        {
            ClearErrors();
        }
    }
}
