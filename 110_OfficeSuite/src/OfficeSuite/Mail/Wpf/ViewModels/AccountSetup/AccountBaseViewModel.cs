/*
 * Base class for the account-setup wizard steps. It stores the injected services and two flags
 * that disable OnContinueCommand while a connection or authentication test runs. Continue first
 * runs CheckForErrors, and only if that finds no errors does it broadcast a forward step-change
 * request tagged with the step the subclass returns from GetWizardViewStep. Subclasses can
 * override CheckForErrors to validate more objects than themselves. Enter and Back both clear the
 * two flags.
 */
namespace OfficeSuite.Mail.Wpf.ViewModels.AccountSetup
{
    using System.Linq.Expressions;
    using System.Net.Sockets;
    using GalaSoft.MvvmLight;
    using GalaSoft.MvvmLight.CommandWpf;

    using OfficeSuite.Framework;
    using OfficeSuite.Framework.Wpf.Validation;
    using OfficeSuite.Mail.Common.DataTransfer;
    using OfficeSuite.Mail.Common.Enums;
    using OfficeSuite.Mail.Common.Exceptions;
    using OfficeSuite.Mail.Common.Interfaces;
    using OfficeSuite.Mail.Core;
    using OfficeSuite.Mail.Core.Enums;
    using OfficeSuite.Mail.Core.Includes;
    using OfficeSuite.Mail.Core.ServiceInterfaces;
    using OfficeSuite.Mail.Wpf.Core;
    using OfficeSuite.Mail.Wpf.Extensions;
    using OfficeSuite.Mail.Wpf.Messages;

    public abstract class AccountBaseViewModel<T> : BaseValidatedViewModel<T>, IAccountViewModel where T : BaseValidatedViewModel<T>
    {
        private readonly IAccountService accountService;
        protected readonly IDispatcher dispatcher;
        protected readonly IMailHostDataService mailHostDataService;
        protected readonly ILogger logger;

        /// <summary>
        /// 143 is the standard IMAP port, and 993 is the standard port for IMAP over implicit TLS.
        /// </summary>
        protected int defaultImapPort = 143;
        protected int defaultImapSecuryConnectionPort = 993;

        /// <summary>
        /// Backing fields for the two in-progress flags. While either flag is true, the can-execute
        /// predicate of OnContinueCommand returns false.
        /// </summary>
        private bool authenticationTestInProgress;
        private bool connectionTestInProgress;
        protected abstract WizardView GetWizardViewStep();

        public AccountBaseViewModel(IMessageBroker messageBroker,
            IDispatcher dispatcher,
            IMailHostDataService mailHostDataService,
            ILogger logger,
            IValidator validator,
            IAccountService accountService) : base(validator)
        {
            // Assigning the broker here makes the Send call in Continue go through the injected
            // broker.
            MessengerInstance = messageBroker;

            this.mailHostDataService = mailHostDataService;
            this.dispatcher = dispatcher;
            this.logger = logger;
            this.accountService = accountService;

            // The predicate is evaluated when the command is queried. The setters below raise only
            // PropertyChanged, not a can-execute change.
            OnContinueCommand = new RelayCommand(Continue, () => !AuthenticationTestInProgress && !ConnectionTestInProgress);
            NeedHelpCommand = new RelayCommand(NeedHelp);
        }

        protected void NeedHelp()
        {
            this.accountService.NeedHelp();
        }

        /// <summary>
        /// Clears both flags on entering the step, so flags left set from an earlier visit do not
        /// keep Continue disabled.
        /// </summary>
        public void Enter()
        {
            ConnectionTestInProgress = false;
            AuthenticationTestInProgress = false;
        }

        /// <summary>
        /// Sends nothing when validation fails, so the wizard stays on the current step. Otherwise
        /// it asks to move forward from the step named by the subclass.
        /// </summary>
        public void Continue()
        {
            // in this case we want to check we textbox was not left empty
            if (CheckForErrors())
            {
                return;
            }

            MessengerInstance.Send(new AccountWizardChangeStepRequest { WizardStep = GetWizardViewStep(), IsNext = true });
        }


        /// <summary>
        /// gets a flag indicating whether a verification test is running
        /// </summary>
        public bool AuthenticationTestInProgress
        {
            get => authenticationTestInProgress;

            set
            {
                authenticationTestInProgress = value;
                RaisePropertyChanged("AuthenticationTestInProgress");
            }
        }

        /// <summary>
        /// get a flag indicating we're verify connection
        /// </summary>
        public bool ConnectionTestInProgress
        {
            get => connectionTestInProgress;

            set
            {
                connectionTestInProgress = value;
                RaisePropertyChanged(() => ConnectionTestInProgress);
            }
        }

        /// <summary>
        /// The rules must be applied before HasErrors is read. Without that, HasErrors would only
        /// reflect the last validation run, not the current field values.
        /// </summary>
        internal virtual bool CheckForErrors()
        {
            ApplyValidationRules();

            return HasErrors;
        }
        
        /// <summary>
        /// Only clears the flags. It sends no step-change message itself.
        /// </summary>
        public virtual void Back()
        {
            ConnectionTestInProgress = false;
            AuthenticationTestInProgress = false;
        }

        public RelayCommand OnContinueCommand { get; set; }

        public RelayCommand NeedHelpCommand { get; set; }
    }
}
