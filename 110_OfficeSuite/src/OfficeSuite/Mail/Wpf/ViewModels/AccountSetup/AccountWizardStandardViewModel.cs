/*
 * View model for the standard step, where one username and password serve both the incoming and
 * the outgoing server. The constructor prefills the email address, makes the email the default
 * username, and builds a localized heading that contains the email. Field checks come from the
 * IStandardValidator passed to the base class, whose Continue validates and sends a forward
 * request tagged Standard. GetEmailPersonalData copies the single credential pair into both the
 * incoming and the outgoing slots.
 */
namespace OfficeSuite.Mail.Wpf.ViewModels.AccountSetup
{
    #region usings

    using GalaSoft.MvvmLight.CommandWpf;
    using OfficeSuite.Framework;
    using OfficeSuite.Framework.Wpf.Validation;
    using OfficeSuite.Mail.Common.Enums;
    using OfficeSuite.Mail.Common.Exceptions;
    using OfficeSuite.Mail.Common.Interfaces;
    using OfficeSuite.Mail.Core;
    using OfficeSuite.Mail.Core.ServiceInterfaces;
    using OfficeSuite.Mail.Wpf.Core;
    using OfficeSuite.Mail.Wpf.Extensions;
    using OfficeSuite.Mail.Wpf.Models;
    using System.Linq.Expressions;
    using System.Net.Mail;

    #endregion

    public class AccountWizardStandardViewModel : AccountBaseViewModel<AccountWizardStandardViewModel>
    {
        private string displayName;
        private string emailAddress;
        private bool isSetupManuallySelected;
        private bool isKnownServer;
        private string password;
        private string setupAccountForText;
        private bool showPassword;
        private string username;

        public AccountWizardStandardViewModel(IMessageBroker messageBroker,
            IDispatcher dispatcher,
            IMailHostDataService accountSetupService,
            string email,
            ILogger logger,
                IStandardValidator validator,
            MiraLor.Localization.ILocalization localization,
                IAccountService accountService)
            : base(messageBroker, dispatcher, accountSetupService, logger, validator, accountService)
        {
            MessengerInstance = messageBroker;
            // Writes the field directly, so no PropertyChanged is raised during construction.
            // ShowPassword starts true.
            showPassword = true;

            EmailAddress = email;
            // The username defaults to the full email address until the user changes it.
            Username = email;
            // string.Format inserts the email into the localized pattern at {0}, so a pattern "x
            // {0}" yields "x " followed by the email. A pattern without a placeholder drops the
            // email, and a malformed pattern throws FormatException.
            SetupAccountForText = string.Format(localization.Localize("OSM_SetupAccountFor"), email);
        }
        
        /// <summary>
        /// The setter raises PropertyChanged on every assignment, even when the value does not
        /// change.
        /// </summary>
        public bool IsKnownServer
        {
            get => isKnownServer;

            set
            {
                isKnownServer = value;
                RaisePropertyChanged("IsKnownServer");
            }
        }
        public string SetupAccountForText
        {
            get => setupAccountForText;

            set
            {
                if (setupAccountForText != value)
                {
                    setupAccountForText = value;
                    RaisePropertyChanged("SetupAccountForText");
                }
            }
        }
        public string DisplayName
        {
            get => displayName;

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
        public bool IsSetupManuallySelected
        {
            get => isSetupManuallySelected;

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
        /// Held as a plain string and passed unchanged into GetEmailPersonalData.
        /// </summary>
        public string Password
        {
            get => password;

            set
            {
                if (value != password)
                {
                    password = value;
                    RaisePropertyChanged("Password");
                }
            }
        }
        public string Username
        {
            get => username;

            set
            {
                if (value != username)
                {
                    username = value;
                    RaisePropertyChanged("Username");
                }
            }
        }
        public bool ShowPassword
        {
            get => showPassword;

            set
            {
                if (value != showPassword)
                {
                    showPassword = value;
                    RaisePropertyChanged("ShowPassword");
                }
            }
        }

        protected override WizardView GetWizardViewStep()
        {
            return WizardView.Standard;
        }

        /// <summary>
        /// The same Username and Password fill both the incoming and the outgoing fields. This is
        /// what sets this step apart from the advanced step, which reads each server's credentials
        /// separately.
        /// </summary>
        public EmailPersonalData GetEmailPersonalData()
        {
            return new EmailPersonalData()
            {
                EmailAddress = EmailAddress,
                IncomingUsername = Username,
                IncomingPassword = Password,
                OutgoingUsername = Username,
                OutgoingPassword = Password,
                DisplayName = DisplayName
            };
        }
    }
}
