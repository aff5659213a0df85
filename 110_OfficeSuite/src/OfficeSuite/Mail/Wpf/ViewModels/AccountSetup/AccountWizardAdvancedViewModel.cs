/*
 * View model for the advanced step, where incoming and outgoing server settings are edited through
 * two child view models passed into the constructor. It can be prefilled with server data
 * (InitializeFromHostData) or with shared credentials (SetDefaultUsernameAndPassword).
 * GetEmailPersonalData assembles the result from its own fields and both children. CheckForErrors
 * extends the base check so that Continue is blocked when this object or either child has
 * validation errors.
 */
namespace OfficeSuite.Mail.Wpf.ViewModels.AccountSetup
{
    using System.Diagnostics.CodeAnalysis;
    using System.Linq;
    using System.Net.Sockets;

    using GalaSoft.MvvmLight.CommandWpf;

    using OfficeSuite.Framework;
    using OfficeSuite.Framework.Wpf.Validation;
    using OfficeSuite.Mail.Common.DataTransfer;
    using OfficeSuite.Mail.Common.Enums;
    using OfficeSuite.Mail.Common.Interfaces;
    using OfficeSuite.Mail.Core.ServiceInterfaces;
    using OfficeSuite.Mail.Wpf.Core;
    using OfficeSuite.Mail.Wpf.Extensions;
    using OfficeSuite.Mail.Wpf.Models;

    public class AccountWizardAdvancedViewModel : AccountBaseViewModel<AccountWizardAdvancedViewModel>
    {
        private string emailAddress;
        private bool connectionTestInProgress;

        private IncomingMailServerViewModel incomingServer;
        private OutgoingMailServerViewModel outgoingServer;

        public AccountWizardAdvancedViewModel(IMessageBroker messageBroker,
            IDispatcher dispatcher,
            IMailHostDataService accountSetupService,
            IncomingMailServerViewModel incomingServer,
            OutgoingMailServerViewModel outgoingServer,
            string email,
            ILogger logger,
            IValidator validator,
            IAccountService accountService)
            : base(messageBroker, dispatcher, accountSetupService, logger, validator, accountService)
        {
            // Assigned through the property, so PropertyChanged is raised when the value is not
            // null.
            EmailAddress = email;

            this.incomingServer = incomingServer;
            this.outgoingServer = outgoingServer;
        }

        public RelayCommand OnAccountAddCommand { get; set; }

        public string EmailAddress
        {
            get => emailAddress;

            set
            {
                // Notifies only on a real change. Assigning the same string again raises nothing.
                if (value != emailAddress)
                {
                    emailAddress = value;
                    RaisePropertyChanged("EmailAddress");
                }
            }
        }

        /// <summary>
        /// Plain auto-property, so assigning it (for example in SetDefaultUsernameAndPassword)
        /// raises no PropertyChanged.
        /// </summary>
        public string DisplayName { get; set; }

        public IncomingMailServerViewModel IncomingServer
        {
            get => incomingServer;
        }

        public OutgoingMailServerViewModel OutgoingServer
        {
            get => outgoingServer;
        }

        /// <summary>
        /// True as soon as either child reports unsaved changes.
        /// </summary>
        public bool Dirty => incomingServer.Dirty || outgoingServer.Dirty;

        /// <summary>
        /// Starts enabled. Unlike EmailAddress, the setter raises PropertyChanged even when the
        /// value does not change.
        /// </summary>
        private bool isUserNameAndPasswordEnabled = true;

        public bool IsUserNameAndPasswordEnabled
        {
            get => isUserNameAndPasswordEnabled;

            set
            {
                isUserNameAndPasswordEnabled = value;
                RaisePropertyChanged("IsUserNameAndPasswordEnabled");
            }
        }

        /// <summary>
        /// Copies one username and one password into both servers, so both start with identical
        /// credentials until the user edits one of them.
        /// </summary>
        public void SetDefaultUsernameAndPassword(string username, string password, string displayName)
        {
            incomingServer.Username = username;
            outgoingServer.Username = username;

            incomingServer.Password = password;
            outgoingServer.Password = password;

            DisplayName = displayName;
        }

        /// <summary>
        /// Reads incoming and outgoing credentials separately from each child, so they can differ
        /// after the user edits one server.
        /// </summary>
        public EmailPersonalData GetEmailPersonalData()
        {
            return new EmailPersonalData()
            {
                EmailAddress = EmailAddress,
                DisplayName = DisplayName,
                IncomingUsername = IncomingServer.Username,
                IncomingPassword = IncomingServer.Password,
                OutgoingUsername = OutgoingServer.Username,
                OutgoingPassword = OutgoingServer.Password
            };
        }

        /// <summary>
        /// Copies address and port as given. The security type is matched by EnumValue against the
        /// child's SecurityTypes list, and if no entry matches, FirstOrDefault leaves SecurityType
        /// at the default of the list's element type.
        /// </summary>
        public void InitializeFromHostData(MailHostData hostData)
        {
            incomingServer.ServerAddress = hostData.IncomingServerAddress;
            incomingServer.ServerPort = hostData.IncomingServerPort;
            incomingServer.SecurityType = incomingServer.SecurityTypes.FirstOrDefault(x => x.EnumValue == hostData.IncomingSecureConnection);

            outgoingServer.ServerAddress = hostData.OutgoingServerAddress;
            outgoingServer.ServerPort = hostData.OutgoingServerPort;
            outgoingServer.SecurityType = outgoingServer.SecurityTypes.FirstOrDefault(x => x.EnumValue == hostData.OutgoingSecureConnection);
        }

        /// <summary>
        /// Checks for errors, we need to override the default implementation
        /// also as server and port are custom viewmodels which has to be checked
        /// for their encapsulted properties
        /// </summary>
        /// <returns><c>True</c> if there are errors, <c>False</c> otherwise</returns>
        internal override bool CheckForErrors()
        {
            // All three rule sets run before anything is read. This way each child's errors are
            // refreshed and shown even when this object already has errors. The || below only
            // short-circuits the reads, not the validation.
            ApplyValidationRules();
            incomingServer.ApplyValidationRules();
            outgoingServer.ApplyValidationRules();

            return HasErrors || incomingServer.HasErrors || outgoingServer.HasErrors;
        }

        /// <summary>
        /// Tags the forward request sent by Continue as coming from the advanced step.
        /// </summary>
        protected override WizardView GetWizardViewStep()
        {
            return WizardView.Advanced;
        }
    }
}
