using System;
using System.Threading;
using System.Threading.Tasks;
using CommunityToolkit.Mvvm.Messaging;
using QuareFen.Core.Contracts.Interfaces;
using QuareFen.Wpf.Dialogs;
using QuareFen.Wpf.InteractionRequest;
using OfficeSuite.Framework;
using OfficeSuite.Localization.Resources;
using OfficeSuite.Mail.Core;
using OfficeSuite.OAuth2;
using OfficeSuite.Organizer.Common.Enums;
using OfficeSuite.Organizer.Configuration;
using OfficeSuite.Organizer.Core;
using OfficeSuite.Organizer.Core.Interfaces;
using OfficeSuite.Organizer.Wpf.Messages;
using OfficeSuite.Organizer.Wpf.Utils;
using Prism.Commands;
using Prism.Mvvm;
using ILogger = OfficeSuite.Framework.ILogger;

namespace OfficeSuite.Organizer.App.ViewModels
{
    /// <summary>
    /// ViewModel for changing Gmail account login credentials using OAuth authentication.
    /// </summary>
    public partial class ChangeGmailLoginViewModel : BindableBase
    {
        private string accountName;
        private bool? dialogResult;
        private IMailAccount mailAccount;
        private readonly IOAuthService oauthService;
        private string password;
        private string username;
        private bool authorizingInProgress;
        private CancellationTokenSource cancellationTokenSource;
        private readonly ILogger logger;
        private readonly IReturnToApp backToAppProtocolService;
        private ConnectionType connectionType;

        public bool AuthorizingInProgress
        {
            get => authorizingInProgress;
            set
            {
                // Re-evaluating the command here is what disables the change-login button while an
                // authorization runs, so a second click cannot start a parallel sign-in.
                if (SetProperty(ref authorizingInProgress, value)) 
                { 
                    ChangeLoginCommand.RaiseCanExecuteChanged();
                }
            }
        }

        public InteractionRequest<Notification, MessageBoxResult> NotificationDialogInteraction { get; } = new();

        public InteractionRequest CloseInteraction { get; } = new();

        public ChangeGmailLoginViewModel(
            IOAuthService oauthService,
            ILogger logger,
            IReturnToApp backToAppProtocolService)
        {
            this.oauthService = oauthService;
            this.logger = logger;
            this.backToAppProtocolService = backToAppProtocolService;
            // Cancelling only closes the dialog with a false result; it does not stop an
            // authorization in progress, which Cancel() handles separately.
            CancelChangesCommand = new DelegateCommand(() => OnClose().Forget(logger));
            // The command can execute only while no authorization is running.
            ChangeLoginCommand = new DelegateCommand(OnChangeLoginCommandExecuted, () => !AuthorizingInProgress);
        }

        /// <summary>
        /// Gets or sets the cancel command.
        /// </summary>
        public DelegateCommand CancelChangesCommand { get; set; }
        /// <summary>
        /// Gets or sets the change login command.
        /// </summary>
        public DelegateCommand ChangeLoginCommand { get; set; }

        /// <summary>
        /// Gets or sets the username.
        /// </summary>
        /// <value>The username.</value>
        public string Username
        {
            get { return username; }
            set
            {
                if (username != value)
                {
                    username = value;
                    RaisePropertyChanged("Username");
                }
            }
        }

        /// <summary>
        /// Gets or sets the password.
        /// </summary>
        /// <value>The password.</value>
        public string Password
        {
            get { return password; }
            set
            {
                if (password != value)
                {
                    password = value;
                    RaisePropertyChanged("Password");
                }
            }
        }

        /// <summary>
        /// Gets or sets the mail account.
        /// </summary>
        /// <value>The mail account.</value>
        public IMailAccount MailAccount
        {
            get { return mailAccount; }
            set
            {
                // Setting the same account again is a no-op; a null account throws here, because
                // its members are read without a check.
                if (mailAccount != value)
                {
                    mailAccount = value;
                    // The username, account name and provider type are copied from the account
                    // when it is set, so later changes to the account are not reflected.
                    Username = mailAccount.IncomingUsername;
                    AccountName = mailAccount.MailAddress;
                    ServerProviderType = mailAccount.ServerProviderType;
                    RaisePropertyChanged("MailAccount");
                }
            }
        }

        /// <summary>
        /// Gets or sets the name of the account.
        /// </summary>
        /// <value>The name of the account.</value>
        public string AccountName
        {
            get { return accountName; }
            set
            {
                accountName = value;
                // The raised name is the property name, so bindings to AccountName are notified.
                RaisePropertyChanged(nameof(AccountName));
            }
        }

        public ServerProviderType ServerProviderType { get; private set; }

        /// <summary>
        /// Optional value set by the caller; when it is null, the provider type taken from the mail
        /// account applies.
        /// </summary>
        public ServerProviderType? ProviderTypeOverride { get; set; }

        /// <summary>
        /// Optional callback set by the caller that receives the sign-in result in place of the
        /// default handling.
        /// </summary>
        public Func<OAuthResult, Task> OnAuthenticatedOverride { get; set; }

        /// <summary>
        /// Handles the Change login command executed event.
        /// </summary>
        public void OnChangeLoginCommandExecuted()
        {
            // Fire-and-forget: exceptions from the async flow go to the logger instead of the
            // command caller.
            OnChangeLoginCommandExecutedAsync().Forget(logger);
        }

        private async Task OnChangeLoginCommandExecutedAsync()
        {
            // The flag is set before authenticating and is reset in the finally block, so the
            // command becomes usable again even if authentication throws.
            AuthorizingInProgress = true;

            try
            {
                await Authenticate();
            }
            finally
            {
                AuthorizingInProgress = false;
            }
        }

        /// <summary>
        /// Gets or sets the dialog result.
        /// </summary>
        public bool? DialogResult {
            get => dialogResult;
            set
            {
                if (dialogResult !=  value)
                {
                    dialogResult = value;
                    RaisePropertyChanged(nameof(DialogResult));
                }
            }
        }

        private Task OnClose()
        {
            // DialogResult is set to false before the close request is raised, so the view sees
            // the cancelled result when it closes.
            DialogResult = false;
            return CloseInteraction.RaiseAsync();
        }

        /// <summary>
        /// Gets or sets the type of the connection.
        /// </summary>
        /// <value>The type of the connection.</value>
        public ConnectionType ConnectionType
        {
            get => connectionType;
            set
            {
                connectionType = value;
                RaisePropertyChanged();
            }
        }

        public void Cancel()
        {
            // Does nothing if no token source exists yet.
            cancellationTokenSource?.Cancel();
        }
    }
}
