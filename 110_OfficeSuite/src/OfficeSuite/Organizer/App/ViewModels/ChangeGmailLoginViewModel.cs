/*
 * View model for the sign-in dialog that the login flow opens for OAuth accounts. It exposes the
 * account's user name, address and provider type, and lets the user cancel. Assigning MailAccount
 * copies those values into Username, AccountName and ServerProviderType, so the account has to be
 * set before the view reads them. Cancelling sets DialogResult to false and raises
 * CloseInteraction, which the view answers by closing. Localization and logging are passed in
 * through the constructor.
 */
using OfficeSuite.Contacts.Core;
using OfficeSuite.Framework;
using QuareFen.Wpf.InteractionRequest;
using OfficeSuite.Mail.Core;
using OfficeSuite.Organizer.Common;
using OfficeSuite.Organizer.Common.Enums;
using OfficeSuite.Organizer.Common.Net;
using OfficeSuite.Organizer.Core;
using OfficeSuite.Organizer.Wpf.Core;
using OfficeSuite.OAuth2;
using Prism.Commands;
using Prism.Mvvm;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;

namespace OfficeSuite.Organizer.App.ViewModels
{
    public class ChangeGmailLoginViewModel : BindableBase
    {
        #region Private Fileds

        /// <summary>
        /// Keys into the localization resources, not display text.
        /// </summary>
        private const string responseTitleLocalizationId = "OSM_OAuthResponseTitle";
        private const string responseBodyGreetingLocalizationId = "GoogleLoginSuccessResponseBodyGreeting";
        private const string responseBodyLocalizationId = "OSM_OAuthLoginSuccessResponseBody";
        private const string errorBodyLocalizationId = "OSM_OAuthProviderErrorBody";

        private string accountName;

        /// <summary>
        /// Null until the dialog ends; OnClose sets it to false.
        /// </summary>
        private bool? dialogResult;
        private IMailAccount mailAccount;
        private IOAuthService oauthService;
        private string password;
        private string username;
        private bool authorizingInProgress;
        private CancellationTokenSource cancellationTokenSource;
        private MiraLor.Localization.ILocalization localization;
        private ILogger logger;
        private ConnectionType connectionType;

        #endregion

        #region Constructors

        public ChangeGmailLoginViewModel(IOAuthService oauthService, MiraLor.Localization.ILocalization localization, ILogger logger)
        {
            this.oauthService = oauthService;

            this.localization = localization;

            this.logger = logger;

            // The close task is not awaited; the logger is handed to Forget.
            CancelChangesCommand = new DelegateCommand(() => OnClose().Forget(logger));
        }
        #endregion

        #region Public commands

        public DelegateCommand CancelChangesCommand { get; set; }

        #endregion

        #region Public Properties

        /// <summary>
        /// The view answers this request by showing a notification and returning the chosen message
        /// box result.
        /// </summary>
        public InteractionRequest<Notification, QuareFen.Wpf.Dialogs.MessageBoxResult> NotificationDialogInteraction { get; } = new InteractionRequest<Notification, QuareFen.Wpf.Dialogs.MessageBoxResult>();

        public InteractionRequest CloseInteraction { get; } = new InteractionRequest();

        public string Username
        {
            get
            {
                return username;
            }
            set
            {
                if (username != value)
                {
                    username = value;
                    RaisePropertyChanged(nameof(Username));
                }
            }
        }

        public string Password
        {
            get
            {
                return password;
            }
            set
            {
                if (password != value)
                {
                    password = value;
                    RaisePropertyChanged(nameof(Password));
                }
            }
        }

        public IMailAccount MailAccount
        {
            get
            {
                return mailAccount;
            }
            set
            {
                // Compares by reference, so assigning the same account again does nothing. The
                // account must not be null, because its user name, address and provider type are
                // read at once.
                if (mailAccount != value)
                {
                    mailAccount = value;
                    // Goes through the Username setter, so the view sees the change notification.
                    Username = mailAccount.IncomingUsername;
                    AccountName = mailAccount.MailAddress;
                    ServerProviderType = mailAccount.ServerProviderType;
                    RaisePropertyChanged(nameof(MailAccount));
                }
            }
        }

        /// <summary>
        /// Raises PropertyChanged on every set, even for an unchanged value, unlike Username and
        /// Password; ConnectionType does the same.
        /// </summary>
        public string AccountName { get => accountName; set { accountName = value; RaisePropertyChanged(nameof(AccountName)); } }

        public ServerProviderType ServerProviderType { get; private set; }

        #endregion

        #region Public Properties

        public bool? DialogResult
        {
            get { return dialogResult; }
            set
            {
                if (dialogResult != value)
                {
                    dialogResult = value;
                    RaisePropertyChanged(nameof(DialogResult));
                }
            }
        }
        private Task OnClose()
        {
            // Set before the close request is raised, so false is already in place when the view
            // reacts to CloseInteraction.
            DialogResult = false;

            return CloseInteraction.RaiseAsync();
        }

        public ConnectionType ConnectionType { get => connectionType; set { connectionType = value; RaisePropertyChanged(nameof(ConnectionType)); } }

        #endregion

        public void Cancel()
        {
            cancellationTokenSource.Cancel();
        }
    }
}
