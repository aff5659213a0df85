namespace GalreRex.Mail.Wpf.ViewModels
{
    using Common.Enums;
    using Common.EventArguments;
    using Common.Interfaces;
    using GalreRex.Mail.Core;
    using GalreRex.Mail.Core.EventArguments;
    using Framework;
    using Framework.Wpf.Extensions;
    using Framework.Wpf.Interactions;
    using Framework.Wpf.Prism;
    using Framework.Wpf.Prism.Dialogs;
    using Prism.Commands;
    using Organizer.Common.Enums;
    using Windows.Services;
    using System;
    using Wpf.Core;
    using GalaSoft.MvvmLight.Messaging;

    using System.Threading;
    using System.Windows;
    using Extensions;
    using MiraLor.Localization;
    using GalreRex.Mail.Common.DataTransfer;

    /// <summary>
    /// ViewModel for the Shell window
    /// </summary>
    public class ShellViewModel : GalaSoft.MvvmLight.ViewModelBase
    {
        /// <summary>
        /// The factory that creates <see cref="MailMessageViewModel"/>
        /// </summary>
        private readonly Func<MailMessageSummaryViewModel, MailMessageViewModel>
            mailMessageViewModelFactory;

        /// <summary>
        /// Shared by the authentication-error and certificate-error handlers, so only one prompt
        /// that takes an account offline and asks the user runs at a time. A count of 1 with a
        /// maximum of 1 makes it a mutex that can be awaited without blocking the UI thread.
        /// </summary>
        private readonly SemaphoreSlim authenticationErrorLock = new SemaphoreSlim(1, 1);

        private readonly IGlobalCommands globalCommands;

        /// <summary>
        /// Class that we must use in order to invoke actions in the UI thread
        /// </summary>
        private readonly IDispatcher dispatcher;

        private readonly MiraLor.Localization.ILocalization localization;

        private readonly ILogger logger;

        /// <summary>
        /// Instance of <see cref="GalreRex.Mail.Core.IApplication"/>
        /// </summary>
        private readonly GalreRex.Mail.Core.IApplication mailApplication;

        /// <summary>
        /// Dialog for changing username/password
        /// </summary>
        private readonly IChangeLoginWindowService changeLoginWindowService;

        /// <summary>
        /// Prism command registered into the global SyncMail composite command. It stays alive for
        /// the whole shell, so the composite holds a strong reference to it.
        /// </summary>
        private readonly DelegateCommand syncMail;

        /// <summary>
        ///     Initializes a new instance of the ShellViewModel class.
        /// </summary>
        /// <param name="dispatcher"></param>
        /// <param name="messageBroker"></param>
        /// <param name="mailApplication"></param>
        /// <param name="logger"></param>
        /// <param name="changeLoginWindowService"></param>
        /// <param name="mailListViewModel">mail list view model</param>
        /// <param name="mailFoldersTreeViewModel">mail folders tree view model</param>
        /// <param name="mailDetailsViewModel">mail details view model</param>
        /// <param name="mailMessageViewModelFactory"></param>
        /// <param name="statusBarViewModel"></param>
        /// <param name="searchBarViewModel"></param>
        /// <param name="unseenMessagesNotificator"></param>
        /// <param name="layoutSettings"></param>
        /// <param name="globalCommands"></param>
        public ShellViewModel(IGlobalCommands globalCommands,
            IDispatcher dispatcher, IMessageBroker messageBroker,
            ILocalization localization,
            GalreRex.Mail.Core.IApplication mailApplication,
            ILogger logger,
            IChangeLoginWindowService changeLoginWindowService,
            EmailListViewModel mailListViewModel,
            MailFoldersTreeViewModel mailFoldersTreeViewModel,
            MailDetailsViewModel mailDetailsViewModel,
            StatusBarViewModel statusBarViewModel,
            SearchBarViewModel searchBarViewModel,
            UnseenMessagesNotificator unseenMessagesNotificator,
            ILayoutSettings layoutSettings,
            Func<MailMessageSummaryViewModel, MailMessageViewModel> mailMessageViewModelFactory)
        {
            this.dispatcher = dispatcher;
            this.localization = localization;
            this.mailApplication = mailApplication;
            this.changeLoginWindowService = changeLoginWindowService;
            this.logger = logger;
            this.globalCommands = globalCommands;
            this.mailMessageViewModelFactory = mailMessageViewModelFactory;
            MessengerInstance = messageBroker;
            // Both handlers are removed in Cleanup.
            mailApplication.MailAccountAuthenticationError += OnAuthenticationError;
            mailApplication.MailAccountCertificateValidationError += MailApplication_MailAccountCertificateValidationError;
            ConfirmationInteraction = new ConfirmationDialogWithCheckInteraction();

            // Set up child view models
            MailListViewModel = mailListViewModel;
            MailFoldersTreeViewModel = mailFoldersTreeViewModel;

            // These handlers are attached before the child view models below are assigned. A
            // selection change raised during construction therefore still finds
            // MailDetailsViewModel and SearchBarViewModel unassigned, so they would be null.
            MailFoldersTreeViewModel.PropertyChanged += MailFoldersTreeViewModel_PropertyChanged;
            MailListViewModel.PropertyChanged += MailListViewModel_PropertyChanged;
            MailDetailsViewModel = mailDetailsViewModel;
            StatusBarViewModel = statusBarViewModel;
            SearchBarViewModel = searchBarViewModel;
            UnseenMessagesNotificator = unseenMessagesNotificator;

            LayoutSettings = layoutSettings;
            // Settings are loaded once here and saved only on ShutdownStarting, so layout changes
            // made in between live in memory only.
            LayoutSettings.Load();

            // Set command after instantiation of the MailListViewModel and MailFilterTreeViewModel.

            syncMail = new DelegateCommand(SyncMailExecuted, SyncMailCanExecute);
            // A composite command that monitors activity only considers active child commands.
            // Without IsActive, the child would be skipped.
            syncMail.IsActive = true;
            globalCommands.SyncMail.RegisterCommand(syncMail);

            ChangeMainLayoutTypeCommand = new DelegateCommand<object>(
                mainLayoutType =>
                    {
                        // The parameter is cast directly. A null or non-MainLayoutType argument
                        // from the view throws InvalidCastException or NullReferenceException.
                        LayoutSettings.MainLayoutType = (MainLayoutType)mainLayoutType;
                    }
            );

            // handle these in a weak manner so that they will auto unsubscribe when closing the app
            WeakEventManager<GalreRex.Mail.Core.IApplication, EventArgs>.AddHandler(mailApplication,
                      "ShutdownStarting", (s, e) => LayoutSettings.Save());
        }

        public ILayoutSettings LayoutSettings { get; set; }

        public bool SyncMailCanExecute()
        {
            // Sync is offered as soon as the application has loaded. Nothing here raises
            // CanExecuteChanged when State changes, apart from after a sync finishes.
            return this.mailApplication.State != ApplicationState.NotLoaded;
        }

        /// <summary>
        /// async void, because a command delegate returns nothing. The catch keeps a failed sync
        /// from escaping to the dispatcher as an unhandled exception.
        /// </summary>
        private async void SyncMailExecuted()
        {
            try
            {
                await this.mailApplication.SynchronizeAllMailAccounts();
            }
            catch (Exception ex)
            {
                this.logger.LogException(ex);
            }
            finally
            {
                // Runs on success and on failure, so bound buttons re-query CanExecute after every
                // sync attempt.
                syncMail.RaiseCanExecuteChanged();
            }
        }

        /// <summary>
        /// Get's called when mail list view model proprety changed
        /// </summary>
        /// <param name="sender">sender object</param>
        /// <param name="e">property changed event args</param>
        private void MailListViewModel_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(this.MailListViewModel.SelectedEmail))
            {
                // Deferred at Background priority so that the selection change finishes rendering
                // first. When the lambda runs it reads SelectedEmail again, so it loads the
                // selection current at that moment, not the one that raised the event. A null
                // selection loads an empty context.
                this.dispatcher.InvokeAsync(() =>
                                            {
                                                this.MailDetailsViewModel.Load(new MailViewContext
                                                                               {
                                                                                   SourceAccount = this.MailListViewModel.SelectedEmail?.MailAccount.Account,
                                                                                   MailMessage = this.MailListViewModel.SelectedEmail != null ? this.mailMessageViewModelFactory(this.MailListViewModel.SelectedEmail) : null,
                                                                                   SearchOptions = this.MailListViewModel.SelectedEmail?.SearchOptions
                                                                               });
                                            },
                        DispatcherPriority.Background);
            }
            else if (e.PropertyName == nameof(this.MailListViewModel.SearchText))
            {
                // Re-highlights the open message with the current search options, deferred like
                // the detail load.
                this.dispatcher.InvokeAsync(() =>
                                            {
                                                this.MailDetailsViewModel.Highlight(this.MailListViewModel.SearchOptions);
                                            },
                        DispatcherPriority.Background);
            }
        }

        /// <summary>
        /// Gets called when one of the property of MailFoldersTreeViewModel changed
        /// </summary>
        /// <param name="sender">sender object</param>
        /// <param name="e">property changed event args</param>
        private void MailFoldersTreeViewModel_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(this.MailFoldersTreeViewModel.SelectedMailAccountItem))
            {
                // A folder item with an empty name is ignored entirely. The list keeps its folder
                // and the search text is not cleared.
                if (this.MailFoldersTreeViewModel.SelectedMailAccountItem is Controls.TreeView.MailFolderViewModel &&
                    string.IsNullOrEmpty(((Controls.TreeView.MailFolderViewModel)this.MailFoldersTreeViewModel.SelectedMailAccountItem).Name))
                {
                    return;
                }

                // this property must be set only after we receive events for the MailFilterTreeViewModel selection change
                this.dispatcher.InvokeAsync(() => { this.MailListViewModel.SelectedFolder = this.MailFoldersTreeViewModel.SelectedMailAccountItem; },
                                            DispatcherPriority.Background);

                // Runs immediately, while the folder assignment above is still queued. The search
                // text is cleared before the list switches folders.
                SearchBarViewModel.SearchText = string.Empty;
            }
        }

        /// <summary>
        /// Gets called when the list of untrusted certificate has changed
        /// </summary>
        /// <param name="sender">Sender object</param>
        /// <param name="e">event args <see cref="CertificateValidationErrorEventArgs"/></param>
        private async void MailApplication_MailAccountCertificateValidationError(object sender, CertificateValidationErrorEventArgs e)
        {
            // Waits behind any authentication prompt in progress, so two dialogs never compete for
            // the same account.
            await this.authenticationErrorLock.WaitAsync();

            try
            {
                // ShowUntrustedCertificateConfirmation is async void and is not awaited. The lock
                // is released as soon as its first await yields, not when the dialog closes. If
                // the sender is not an IMailAccount, it receives null and throws.
                this.ShowUntrustedCertificateConfirmation(sender as IMailAccount, e.CertificateInfo);
            }
            finally
            {
                this.authenticationErrorLock.Release();
            }
        }

        /// <summary>
        /// Unsubscribe from events
        /// </summary>
        public override void Cleanup()
        {
            this.mailApplication.MailAccountAuthenticationError -= this.OnAuthenticationError;
            this.mailApplication.MailAccountCertificateValidationError -= this.MailApplication_MailAccountCertificateValidationError;
            base.Cleanup();
        }

        /// <summary>
        /// Gets confirmation interaction for the untrusted certificate dialog
        /// </summary>
        public ConfirmationDialogWithCheckInteraction ConfirmationInteraction { get; }

        /// <summary>
        /// Shows the dialog for confirming the allowance for an untrusted certificate
        /// </summary>
        /// <param name="mailAccount">The selected mail account</param>
        /// <param name="certificateInfo">The info about the certificate that needs validation</param>
        private async void ShowUntrustedCertificateConfirmation(IMailAccount mailAccount, CertificateInfo certificateInfo)
        {
            // The account is taken offline before the prompt so it does not keep retrying the
            // connection with the rejected certificate while the user decides.
            await mailAccount.GoOfflineAsync(GalreRex.Mail.Core.Enums.OfflineReason.CertificateRequestsConnection);

            var confirmationDialog = new DialogWithCheckConfirmation
            {
                CheckboxText = localization.Localize("GeneralDialog_DontAskAgain"),
                Title = localization.Localize("OSM_AllowUntrustedCertificateTitle"),
                Content = string.Format(localization.Localize("OSM_AllowUntrustedCertificateMessage"),
                mailAccount.MailAddress),
            };

            // The interaction result arrives through the callback, not through a return value.
            this.ConfirmationInteraction.ShowDialog(
                confirmationDialog,
                c => this.OnShowUntrustedCertificateConfirmationClosed(mailAccount, c, certificateInfo));
        }

        /// <summary>
        /// Gets called after the user gives a confirmation about the allowance for an untrusted certificate
        /// </summary>
        /// <param name="mailAccount">The selected mail account</param>
        /// <param name="dialogConfirmation">The dialog confirmation</param>
        /// <param name="certificateInfo">The info about the certificate that needs validation</param>
        private async void OnShowUntrustedCertificateConfirmationClosed(IMailAccount mailAccount, DialogWithCheckConfirmation dialogConfirmation, CertificateInfo certificateInfo)
        {
            // The permanent choice is stored in account settings, and the session choice only for
            // this run. Any other result, such as a cancel, leaves the account offline, where it
            // was put before the dialog.
            if (dialogConfirmation.ConfirmResult == MessageBoxWithCheckResult.ConfirmAndDontAskAgain)
            {
                mailAccount.CertificatesSettingsHelper.AddAllowedUntrustedCertificatePermanent(certificateInfo);
                await mailAccount.GoOnlineAsync();
            }
            else if (dialogConfirmation.ConfirmResult == MessageBoxWithCheckResult.Confirm)
            {
                mailAccount.CertificatesSettingsHelper.AddAllowedUntrustedCertificateSession(certificateInfo);
                await mailAccount.GoOnlineAsync();
            }
        }

        /// <summary>
        /// user name/password pair is not valid or can't be used to login into email account
        /// </summary>
        /// <param name="eventArgs"> event arguments</param>
        /// <param name="sender">email account</param>
        private async void OnAuthenticationError(object sender, AccountAuthenticationErrorEventArgs eventArgs)
        {
            // The value stays null when the account does not need user intervention, so in that
            // case nothing is re-enabled afterwards.
            bool? dialogResult = null;
            // This lookup is outside the try block. If it fails, the lock is never taken, so the
            // finally block must not run Release.
            var mailAccount = this.mailApplication.GetMailAccount(eventArgs.Account);

            try
            {
                // The WaitAsync call sits inside the try block. If it throws, finally still
                // releases a lock that was never acquired, which lets the count go past 1 and
                // throw SemaphoreFullException.
                await this.authenticationErrorLock.WaitAsync();
                // Only accounts flagged RequiresUserIntervention are prompted. A queued duplicate
                // error that arrives after the account was already fixed falls through and prompts
                // nothing.
                if (mailAccount.State == GalreRex.Mail.Core.Enums.MailAccountState.RequiresUserIntervention)
                {
                    // OAuth accounts go through re-authorisation instead of a username and
                    // password form. In both branches the account goes offline before the dialog
                    // opens.
                    if (mailAccount.IsOauth)
                    {
                        await mailAccount.GoOfflineAsync(GalreRex.Mail.Core.Enums.OfflineReason.AuthenticationError);
                        dialogResult = await this.changeLoginWindowService.ShowGmailDialog(mailAccount, eventArgs.ConnectionType);
                    }
                    else
                    {
                        await mailAccount.GoOfflineAsync(GalreRex.Mail.Core.Enums.OfflineReason.AuthenticationError);
                        dialogResult = await this.changeLoginWindowService.ShowDialog(mailAccount, eventArgs.ConnectionType);
                    }
                }
            }
            finally
            {
                this.authenticationErrorLock.Release();
            }

            // Reconnecting happens outside the lock, so a slow sync does not hold back the next
            // error prompt.
            if (dialogResult == true)
            {
                await mailAccount.GoOnlineAsync();
                await mailAccount.SynchronizeAsync();
            }
        }

        /// <summary>
        /// Gets or sets the mail list view model
        /// </summary>
        public EmailListViewModel MailListViewModel { get; set; }

        /// <summary>
        /// Gets or sets the mail filter tree view model
        /// </summary>
        public MailFoldersTreeViewModel MailFoldersTreeViewModel { get; set; }

        /// <summary>
        /// Gets or sets the status bar view model
        /// </summary>
        public StatusBarViewModel StatusBarViewModel { get; set; }

        /// <summary>
        /// Gets or sets the mail details view model
        /// </summary>
        public MailDetailsViewModel MailDetailsViewModel { get; set; }

        public SearchBarViewModel SearchBarViewModel { get; set; }

        /// <summary>
        /// Gets or sets the <see cref="UnseenMessagesNotificator"/>
        /// </summary>
        public UnseenMessagesNotificator UnseenMessagesNotificator { get; set; }

        /// <summary>
        /// Command for Change Main Layout Type
        /// </summary>
        public DelegateCommand<object> ChangeMainLayoutTypeCommand { get; set; }
    }
}
