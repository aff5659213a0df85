/*
 * Backs the standard mail setup page, where the user confirms an email address, login name,
 * password and display name. The constructor pre-fills the address and login name from the email
 * it is given and builds the localized heading. GetEmailPersonalData then turns the current values
 * into an EmailPersonalData for the step that configures the account. IsKnownServer,
 * IsSetupManuallySelected and ShowPassword carry view state only and are not read by anything in
 * this class.
 */
namespace OfficeSuite.Organizer.App.ViewModels.AccountSetup
{
    using GalaSoft.MvvmLight.Messaging;

    using MiraLor.Localization;

    using OfficeSuite.Framework;
    using OfficeSuite.Framework.Wpf.Validation;
    using OfficeSuite.Mail.Common.DataTransfer;
    using OfficeSuite.Mail.Core.ServiceInterfaces;
    using OfficeSuite.Mail.Wpf.Models;
    using OfficeSuite.Organizer.Common.Interfaces;
    using OfficeSuite.Organizer.Shell.Setup;
    using OfficeSuite.Organizer.Wpf.Core;
    using OfficeSuite.Organizer.Wpf.Extensions;


    public class AccountWizardStandardViewModel : AccountBaseViewModel<AccountWizardStandardViewModel>
    {
        #region Properties

        private string displayName;
        private string emailAddress;
        private bool isSetupManuallySelected;
        private bool isKnownServer;
        private string password;
        private string setupAccountForText;
        private bool showPassword;
        private string username;

        public AccountWizardStandardViewModel(IMessageBroker messageBroker, IDispatcher dispatcher,
            IAccountHostDataProvider accountHostDataProvider, string email, ILogger logger, IStandardValidator validator, ILocalization localization, IAccountService accountService)
            : base(messageBroker, dispatcher, accountHostDataProvider, logger, validator, accountService)
        {
            // The message broker also serves as the MVVM Light messenger. The cast throws
            // InvalidCastException if the broker does not implement IMessenger.
            this.MessengerInstance = (IMessenger)messageBroker;
            // Set on the field, so the password starts visible without raising a change
            // notification during construction.
            this.showPassword = true;
            this.EmailAddress = email;
            // The login name defaults to the full email address, so both properties start as the
            // same string until the user edits Username.
            this.Username = email;
            // The email is inserted as argument 0 of the localized format string. string.Format
            // throws if the lookup returns null.
            this.SetupAccountForText = string.Format(localization.Localize("OSM_SetupAccountFor"), email);
        }

        /// <summary>
        /// Unlike the other setters, this one raises PropertyChanged on every assignment, even when
        /// the value is unchanged.
        /// </summary>
        public bool IsKnownServer
        {
            get => this.isKnownServer;
            set
            {
                this.isKnownServer = value;
                this.RaisePropertyChanged();
            }
        }

        public string SetupAccountForText
        {
            get => this.setupAccountForText;
            set
            {
                if (this.setupAccountForText != value)
                {
                    this.setupAccountForText = value;
                    this.RaisePropertyChanged();
                }
            }
        }

        public string DisplayName
        {
            get => this.displayName;
            set
            {
                if (value != this.displayName)
                {
                    this.displayName = value;
                    this.RaisePropertyChanged();
                }
            }
        }

        public string EmailAddress
        {
            get => this.emailAddress;
            set
            {
                if (value != this.emailAddress)
                {
                    this.emailAddress = value;
                    this.RaisePropertyChanged();
                }
            }
        }

        public bool IsSetupManuallySelected
        {
            get => this.isSetupManuallySelected;
            set
            {
                if (this.isSetupManuallySelected != value)
                {
                    this.isSetupManuallySelected = value;
                    this.RaisePropertyChanged();
                }
            }
        }

        public string Password
        {
            get => this.password;
            set
            {
                if (value != this.password)
                {
                    this.password = value;
                    this.RaisePropertyChanged();
                }
            }
        }

        public string Username
        {
            get => this.username;
            set
            {
                if (value != this.username)
                {
                    this.username = value;
                    this.RaisePropertyChanged();
                }
            }
        }

        public bool ShowPassword
        {
            get => this.showPassword;
            set
            {
                if (value != this.showPassword)
                {
                    this.showPassword = value;
                    this.RaisePropertyChanged();
                }
            }
        }

        #endregion

        protected override WizardView GetWizardViewStep() => WizardView.Standard;

        /// <summary>
        /// Incoming and outgoing servers both receive the same Username and Password. DisplayName
        /// is passed as it stands, even when it was never set and is still null.
        /// </summary>
        public EmailPersonalData GetEmailPersonalData()
        {
            return new EmailPersonalData
            {
                EmailAddress = this.EmailAddress,
                IncomingUsername = this.Username,
                IncomingPassword = this.Password,
                OutgoingUsername = this.Username,
                OutgoingPassword = this.Password,
                DisplayName = this.DisplayName
            };
        }
    }
}
