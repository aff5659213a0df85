/*
 * Shared base for the account-setup wizard steps. It holds the injected services, exposes
 * Continue, Skip and Need-help commands, and turns a step change into an
 * AccountWizardChangeStepRequest sent through the message broker. Each subclass supplies only its
 * own WizardView through GetWizardViewStep, and that value tags every request it sends. Continue
 * runs validation through CheckForErrors first and sends nothing while errors remain, whereas Skip
 * sends without validating. Two in-progress flags block both Continue and Skip, and Enter and Back
 * clear them so the step starts with both commands allowed.
 */
namespace OfficeSuite.Organizer.App.ViewModels.AccountSetup
{
    using GalaSoft.MvvmLight.CommandWpf;
    using OfficeSuite.Framework;
    using OfficeSuite.Framework.Wpf.Validation;
    using OfficeSuite.Mail.Core.ServiceInterfaces;
    using OfficeSuite.Organizer.App.Messages;
    using OfficeSuite.Organizer.Common.Interfaces;
    using OfficeSuite.Organizer.Shell.Setup;
    using OfficeSuite.Organizer.Wpf.Core;
    using OfficeSuite.Organizer.Wpf.Extensions;

    public abstract class AccountBaseViewModel<T> : BaseValidatedViewModel<T>, IAccountViewModel 
        where T : BaseValidatedViewModel<T>
    {
        protected readonly IAccountService accountService;
        protected readonly IDispatcher dispatcher;
        protected readonly IAccountHostDataProvider accountHostDataProvider;
        protected readonly ILogger logger;

        /// <summary>
        /// Standard IMAP ports: 143 for plain connections and 993 for implicit TLS. They are
        /// protected and mutable, so a subclass can replace them.
        /// </summary>
        protected int defaultImapPort = 143;
        protected int defaultImapSecuryConnectionPort = 993;

        bool authenticationTestInProgress;
        bool connectionTestInProgress;

        public AccountBaseViewModel(
            IMessageBroker messageBroker, 
            IDispatcher dispatcher,
            IAccountHostDataProvider accountSetupService,
            ILogger logger,
            IValidator validator,
            IAccountService accountService) : base(validator)
        {
            // The broker becomes the MVVM Light messenger, so every Send in this class and its
            // subclasses goes through it.
            this.MessengerInstance = messageBroker;
            this.accountHostDataProvider = accountSetupService;
            this.dispatcher = dispatcher;
            this.logger = logger;
            this.accountService = accountService;

            // Continue and Skip are refused while either a connection test or an authentication
            // test is running. Need help has no such guard.
            OnContinueCommand = new RelayCommand(Continue, () => !AuthenticationTestInProgress && !ConnectionTestInProgress);
            OnSkipCommand = new RelayCommand(Skip, () => !AuthenticationTestInProgress && !ConnectionTestInProgress);
            NeedHelpCommand = new RelayCommand(NeedHelp);
        }

        protected void NeedHelp()
        {
            accountService.NeedHelp();
        }

        /// <summary>
        /// Clears both test flags so the Continue and Skip guards pass again when the step becomes
        /// active.
        /// </summary>
        public void Enter()
        {
            this.ConnectionTestInProgress = false;
            this.AuthenticationTestInProgress = false;
        }

        /// <summary>
        /// CheckForErrors returns true when validation failed. In that case nothing is sent and the
        /// wizard stays on this step; otherwise a forward request tagged with this step's view is
        /// sent.
        /// </summary>
        public void Continue()
        {
            if (!CheckForErrors())
            {
                this.MessengerInstance.Send<AccountWizardChangeStepRequest>(new AccountWizardChangeStepRequest()
                {
                    WizardStep = GetWizardViewStep(),
                    IsNext = true
                });
            }
        }

        /// <summary>
        /// No validation runs here. The request carries IsSkipDialogueRequested in addition to the
        /// forward flag, which separates a skip from a normal Continue.
        /// </summary>
        public void Skip()
        {
            this.MessengerInstance.Send<AccountWizardChangeStepRequest>(new AccountWizardChangeStepRequest()
            {
                WizardStep = GetWizardViewStep(),
                IsNext = true,
                IsSkipDialogueRequested = true
            });
        }

        public bool AuthenticationTestInProgress
        {
            get
            {
                return authenticationTestInProgress;
            }
            set
            {
                authenticationTestInProgress = value;

                // Notifies unconditionally, so even setting the same value again raises the
                // change.
                this.RaisePropertyChanged("AuthenticationTestInProgress");
            }
        }

        public bool ConnectionTestInProgress
        {
            get
            {
                return connectionTestInProgress;
            }
            set
            {
                connectionTestInProgress = value;
                RaisePropertyChanged(() => ConnectionTestInProgress);
            }
        }

        /// <summary>
        /// Applies the rules first so HasErrors reflects the current values rather than an earlier
        /// run. The result is true when errors exist, which is the opposite sense of "valid".
        /// Subclasses override this to validate extra objects or to skip running the rules.
        /// </summary>
        internal virtual bool CheckForErrors()
        {
            ApplyValidationRules();
            return HasErrors;
        }

        public virtual void Back()
        {
            this.ConnectionTestInProgress = false;
            this.AuthenticationTestInProgress = false;
        }

        /// <summary>
        /// The value returned here becomes WizardStep in every change-step request this view model
        /// sends.
        /// </summary>
        protected abstract WizardView GetWizardViewStep();

        public RelayCommand OnContinueCommand { get; set; }
        public RelayCommand OnSkipCommand { get; set; }

        public RelayCommand NeedHelpCommand { get; set; }
    }
}
