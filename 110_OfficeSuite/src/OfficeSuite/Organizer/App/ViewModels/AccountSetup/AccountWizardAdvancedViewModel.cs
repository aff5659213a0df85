/*
 * Wizard step for manual mail server settings. It wraps one incoming and one outgoing server view
 * model, fills both from host data, copies a single username and password into both, and gathers
 * everything into an EmailPersonalData. Validation spans three objects: CheckForErrors applies the
 * rules on this view model and on each server, so the base Continue moves on only when all three
 * are free of errors. Dirty reports whether either server has been edited. Both server objects are
 * injected once and never replaced, so views bound to IncomingServer and OutgoingServer keep the
 * same instances.
 */
namespace OfficeSuite.Organizer.App.ViewModels.AccountSetup
{
    using System.Linq;
    using GalaSoft.MvvmLight.CommandWpf;
    using OfficeSuite.Framework;
    using OfficeSuite.Framework.Wpf.Validation;
    using OfficeSuite.Mail.Common.DataTransfer;
    using OfficeSuite.Mail.Common.Enums;
    using OfficeSuite.Mail.Core.ServiceInterfaces;
    using OfficeSuite.Mail.Wpf.Models;
    using OfficeSuite.Organizer.Common.Interfaces;
    using OfficeSuite.Organizer.Shell.Setup;
    using OfficeSuite.Organizer.Wpf.Core;
    using OfficeSuite.Organizer.Wpf.Extensions;

    public class AccountWizardAdvancedViewModel : AccountBaseViewModel<AccountWizardAdvancedViewModel>
    {
        string emailAddress;
        bool connectionTestInProgress;

        IncomingMailServerViewModel incomingServer;
        OutgoingMailServerViewModel outgoingServer;

        /// <summary>
        /// Starts true and is exposed through IsUserNameAndPasswordEnabled, whose setter notifies
        /// on every assignment.
        /// </summary>
        bool isUserNameAndPasswordEnabled = true;

        public AccountWizardAdvancedViewModel(
            IMessageBroker messageBroker, 
            IDispatcher dispatcher,
            IAccountHostDataProvider accountHostDataProvider,
            IncomingMailServerViewModel incomingServer,
            OutgoingMailServerViewModel outgoingServer, string email, 
            ILogger logger,
            IValidator validator,
            IAccountService accountService)
            : base(messageBroker, dispatcher, accountHostDataProvider, logger, validator, accountService)
        {
            // Assigned through the property so the change check and notification apply; the server
            // objects are then stored directly.
            this.EmailAddress = email;
            this.incomingServer = incomingServer;
            this.outgoingServer = outgoingServer;
        }

        public RelayCommand OnAccountAddCommand { get; set; }

        public string EmailAddress
        {
            get
            {
                return emailAddress;
            }
            set
            {
                // Ordinal string comparison: setting the same address again raises no
                // notification.
                if (value != emailAddress)
                {
                    emailAddress = value;
                    this.RaisePropertyChanged("EmailAddress");
                }
            }
        }

        /// <summary>
        /// A plain auto-property that raises no change notification. It is filled by
        /// SetDefaultUsernameAndPassword and read by GetEmailPersonalData.
        /// </summary>
        public string DisplayName { get; set; }

        /// <summary>
        /// Read-only: the injected instance stays for the life of this view model, and its own
        /// properties hold the editable server state.
        /// </summary>
        public IncomingMailServerViewModel IncomingServer
        {
            get
            {
                return incomingServer;
            }
        }

        public OutgoingMailServerViewModel OutgoingServer
        {
            get
            {
                return outgoingServer;
            }
        }

        /// <summary>
        /// True as soon as either server reports changes. For example, an unedited incoming server
        /// and an edited outgoing server give true.
        /// </summary>
        public bool Dirty
        {
            get
            {
                return incomingServer.Dirty || outgoingServer.Dirty;
            }
        }

        public bool IsUserNameAndPasswordEnabled
        {
            get
            {
                return isUserNameAndPasswordEnabled;
            }
            set
            {
                isUserNameAndPasswordEnabled = value;
                this.RaisePropertyChanged("IsUserNameAndPasswordEnabled");
            }
        }

        /// <summary>
        /// One set of credentials goes into both servers. For example, username "user@host" becomes
        /// both the incoming and the outgoing login.
        /// </summary>
        public void SetDefaultUsernameAndPassword(string username, string password, string displayName)
        {
            this.IncomingServer.Username = username;
            this.OutgoingServer.Username = username;
            this.IncomingServer.Password = password;
            this.OutgoingServer.Password = password;
            this.DisplayName = displayName;
        }

        /// <summary>
        /// Credentials are read from the server view models, not from this class. Later edits made
        /// on either server are therefore what gets returned.
        /// </summary>
        public EmailPersonalData GetEmailPersonalData()
        {
            return new EmailPersonalData()
            {
                EmailAddress = this.EmailAddress,
                DisplayName = this.DisplayName,
                IncomingUsername = incomingServer.Username,
                IncomingPassword = incomingServer.Password,
                OutgoingUsername = outgoingServer.Username,
                OutgoingPassword = outgoingServer.Password,
            };
        }

        /// <summary>
        /// Address and port are copied straight across. The security type is looked up in each
        /// server's own SecurityTypes list by enum value.
        /// </summary>
        public void InitializeFromHostData(MailHostData hostData)
        {
            incomingServer.ServerAddress = hostData.IncomingServerAddress;
            incomingServer.ServerPort = hostData.IncomingServerPort;
            // When no entry's EnumValue matches the host value, FirstOrDefault yields the element
            // type's default, and that default is assigned as is.
            incomingServer.SecurityType = incomingServer.SecurityTypes.FirstOrDefault(x => x.EnumValue == hostData.IncomingSecureConnection);

            outgoingServer.ServerAddress = hostData.OutgoingServerAddress;
            outgoingServer.ServerPort = hostData.OutgoingServerPort;
            outgoingServer.SecurityType = outgoingServer.SecurityTypes.FirstOrDefault(x => x.EnumValue == hostData.OutgoingSecureConnection);
        }

        /// <summary>
        /// All three rule sets run before any result is read, so invalid fields on this view model
        /// and on both servers are flagged in one pass instead of stopping at the first object with
        /// errors.
        /// </summary>
        internal override bool CheckForErrors()
        {
            ApplyValidationRules();
            this.incomingServer.ApplyValidationRules();
            this.outgoingServer.ApplyValidationRules();
            return HasErrors || this.incomingServer.HasErrors || this.outgoingServer.HasErrors;
        }

        protected override WizardView GetWizardViewStep()
        {
            return WizardView.AccountWizardAdvancedView;
        }
    }
}
