/*
 * Serves as the base for menu bar view models, with commands that switch the application between
 * online and offline, open the help and feedback pages through UriUtils.OpenSafe, and show the
 * mail and contacts account migration dialogs. The constructor copies the application's current
 * online state into ApplicationState and subscribes to IsOnlineChanged, whose handler keeps
 * ApplicationState and the derived IsOnline in step afterwards. Cleanup removes that subscription;
 * while it stays attached, the application's event holds a reference to the view model. A flag set
 * during an online/offline switch disables the toggle command until the switch finishes or fails.
 */
using System;
using System.Windows;
using QuareFen.Core;
using GalreRex.Framework;
using OfficeSuite.Framework;
using OfficeSuite.Organizer.Core;
using OfficeSuite.Organizer.Core.Enums;
using OfficeSuite.Organizer.Wpf.Windows.Services;
using Prism.Commands;
using Prism.Mvvm;
using MiraLor.Utils;
using QuareFen.Wpf.Dialogs;

namespace OfficeSuite.Organizer.Wpf.ViewModels.Base
{
    public abstract class MenuBarViewModelBase : BindableBase
    {
        /// <summary>
        /// Opened by SendFeedbackCommand through OpenUrl; MailHelpUrl is opened the same way by
        /// OpenMailHelpCommand.
        /// </summary>
        protected const string SendFeedbackUrl = "https://docs.google.com/forms/d/e/FEEDBACK_FORM_ID/viewform";
        protected const string MailHelpUrl     = "https://support.example/hc/en-us/categories/mail";

        protected readonly ILogger logger;
        protected readonly IApplication application;
        private readonly IAccountMigrationWindowService accountMigrationWindowService;
        private readonly IContactsAccountMigrationWindowService contactsAccountMigrationWindowService;
        /// <summary>
        /// True only while ToggleOnlineOfflineExecuted awaits the switch;
        /// ToggleOnlineOfflineCanExecute returns its negation, so the toggle is disabled for that
        /// time.
        /// </summary>
        protected bool toggleOnlineOfflineExecuting = false;
        protected string onlineOfflineMenuText;
        protected ApplicationState applicationState;
        /// <summary>
        /// Hold the results of the latest CanExecute checks of the two wizard commands, exposed for
        /// binding.
        /// </summary>
        private bool migrationWizardEnabled;
        private bool contactsMigrationWizardEnabled;

        public MenuBarViewModelBase(ILogger logger,
            IApplication application,
            IAccountMigrationWindowService accountMigrationWindowService,
            IContactsAccountMigrationWindowService contactsAccountMigrationWindowService)
        {
            this.logger = logger;
            this.application = application;
            this.accountMigrationWindowService = accountMigrationWindowService;
            this.contactsAccountMigrationWindowService = contactsAccountMigrationWindowService;
            // Seeds the state from the application before subscribing, so the view shows the
            // current mode even if IsOnlineChanged never fires.
            this.ApplicationState = this.application.IsOnline ? ApplicationState.Online : ApplicationState.Offline;

            this.ToggleOnlineOffline = new DelegateCommand(ToggleOnlineOfflineExecuted, ToggleOnlineOfflineCanExecute);
            this.OpenMailHelpCommand = new DelegateCommand(this.OpenMailHelpExecuted);
            this.SendFeedbackCommand = new DelegateCommand(this.SendFeedbackExecuted);
            
            this.ShowMigrationWizardCommand = new MiraLor.DelegateCommand(this.OnShowMigrationWizardExecuted, this.OnShowMigrationWizardCanExecute);
            this.ShowContactsMigrationWizardCommand = new MiraLor.DelegateCommand(this.OnShowContactsMigrationWizardExecuted, this.OnShowContactsMigrationWizardCanExecute);
            
            this.application.IsOnlineChanged += this.ApplicationStateChanged;
        }

        public bool MigrationWizardEnabled
        {
            get => this.migrationWizardEnabled;
            set => this.SetProperty(ref this.migrationWizardEnabled, value);
        }

        public bool ContactsMigrationWizardEnabled
        {
            get => this.contactsMigrationWizardEnabled;
            set => this.SetProperty(ref this.contactsMigrationWizardEnabled, value);
        }

        public MiraLor.DelegateCommand ShowMigrationWizardCommand { get; }
        private void OnShowMigrationWizardExecuted(object obj)
        {
            this.accountMigrationWindowService.ShowDialog();
        }
        private bool OnShowMigrationWizardCanExecute(object obj)
        {
            // CanExecute also refreshes MigrationWizardEnabled, so a query raises a change
            // notification when the valid account count crosses zero, e.g. going from 0 to 2
            // accounts flips it to true.
            this.MigrationWizardEnabled = this.accountMigrationWindowService.ValidAccountsCount > 0;

            return this.MigrationWizardEnabled;
        }
        
        public MiraLor.DelegateCommand ShowContactsMigrationWizardCommand { get; }
        private void OnShowContactsMigrationWizardExecuted(object obj)
        {
            this.contactsAccountMigrationWindowService.ShowDialog();
        }
        private bool OnShowContactsMigrationWizardCanExecute(object obj)
        {
            // Same pattern as the mail wizard: the result is stored in
            // ContactsMigrationWizardEnabled before being returned.
            this.ContactsMigrationWizardEnabled = this.contactsAccountMigrationWindowService.ThereAreAccountsToMigrate();

            return this.ContactsMigrationWizardEnabled;
        }
        
        public DelegateCommand ToggleOnlineOffline { get; private set; }

        public DelegateCommand OpenMailHelpCommand { get; set; }

        public DelegateCommand SendFeedbackCommand { get; set; }

        public ApplicationState ApplicationState
        {
            get { return this.applicationState; }
            // Only the constructor and ApplicationStateChanged set the state. Notifications are
            // raised only on an actual change, and IsOnline is announced too because it is
            // computed from this property.
            private set 
            {
                if (this.applicationState != value)
                {
                    this.applicationState = value;
                    this.RaisePropertyChanged("ApplicationState");
                    this.RaisePropertyChanged("IsOnline");
                }
            }
        }

        public bool IsOnline
        {
            get { return this.ApplicationState == ApplicationState.Online; }
        }

        public void Cleanup()
        {
            this.application.IsOnlineChanged -= ApplicationStateChanged;
        }

        /// <summary>
        /// Every exception from the switch is caught and logged here, since an async void handler
        /// has no caller to receive it. The direction follows application.IsOnline at execution
        /// time: offline goes online, online goes offline with UserRequested as the reason.
        /// ApplicationState is not set here; it changes when the application raises
        /// IsOnlineChanged.
        /// </summary>
        public async void ToggleOnlineOfflineExecuted()
        {
            // Disables the toggle before the first await, so a second click cannot start another
            // switch.
            this.toggleOnlineOfflineExecuting = true;
            this.ToggleOnlineOffline.RaiseCanExecuteChanged();

            try
            {
                if (!this.application.IsOnline)
                {
                    await this.application.GoOnlineAsync();
                }
                else
                {
                    await this.application.GoOfflineAsync(ApplicationOfflineReason.UserRequested);
                }

                this.toggleOnlineOfflineExecuting = false;
                this.ToggleOnlineOffline.RaiseCanExecuteChanged();
            }
            catch (Exception ex)
            {
                this.logger.LogError(ex);
            }
            finally
            {
                // Runs after success and failure alike, so the toggle is re-enabled even when the
                // switch throws.
                this.toggleOnlineOfflineExecuting = false;
                this.ToggleOnlineOffline.RaiseCanExecuteChanged();
            }
        }

        public bool ToggleOnlineOfflineCanExecute()
        {
            return !this.toggleOnlineOfflineExecuting;
        }

        protected void OpenMailHelpExecuted()
        {
            this.OpenUrl(MailHelpUrl);
        }

        protected void SendFeedbackExecuted()
        {
            this.OpenUrl(SendFeedbackUrl);
        }

        /// <summary>
        /// Failures to open the link are logged and not rethrown, so a menu click does not throw
        /// into the UI.
        /// </summary>
        protected void OpenUrl(string url)
        {
            try
            {
                UriUtils.OpenSafe(url);
            }
            catch (Exception ex)
            {
                this.logger.LogError(ex);
            }
        }

        /// <summary>
        /// Maps the application's IsOnline to Online or Offline; the setter raises notifications
        /// only when the value changes.
        /// </summary>
        protected void ApplicationStateChanged(object sender, EventArgs e)
        {
            this.ApplicationState = this.application.IsOnline ? ApplicationState.Online : ApplicationState.Offline;
        }
    }
}
