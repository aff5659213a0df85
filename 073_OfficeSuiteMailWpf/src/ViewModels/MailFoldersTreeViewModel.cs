/*
 * Tracks which mail folder is selected in the folders tree and opens it in the account it belongs
 * to. Selection moves both ways through a binding with the tree data source, which comes from the
 * factory for AccountType.Mail. Setting SelectedMailAccountItem records the previous item, clears
 * the highlight and starts a background open. That open updates FolderName and AccountName, and it
 * returns the previously selected account to its inbox when the account changes. New-mail requests
 * raise a compose interaction for the given account, or else for the selected account or the first
 * user account.
 */
using CommunityToolkit.Mvvm.Input;
using QuareFen.Wpf.InteractionRequest;
using OfficeSuite.Framework;
using OfficeSuite.Framework.Wpf.Bindings;
using OfficeSuite.Mail.Core;
using OfficeSuite.Mail.Core.Enums;
using OfficeSuite.Mail.Wpf.Controls.TreeView;
using OfficeSuite.Mail.Wpf.Core;
using OfficeSuite.Mail.Wpf.Events;
using OfficeSuite.Organizer.Wpf.Events;
using OfficeSuite.Mail.Wpf.Windows.Services;
using OfficeSuite.Organizer.Common.Data;
using OfficeSuite.Organizer.Common.Enums;
using OfficeSuite.Organizer.Common.Interfaces;
using OfficeSuite.Organizer.Core;
using OfficeSuite.Organizer.Core.Interfaces;
using OfficeSuite.Organizer.Wpf.Controls.TreeView;
using OfficeSuite.Organizer.Wpf.Core;
using OfficeSuite.Organizer.Wpf.Enums;
using OfficeSuite.Organizer.Wpf.Utils;
using OfficeSuite.Organizer.Wpf.ViewModels;
using Prism.Commands;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Threading;
using System.Threading.Tasks;

namespace OfficeSuite.Mail.Wpf.ViewModels
{
    public class MailFoldersTreeViewModel : ViewModelHandling,
        IDisposable
    {
        private const int bufferingTimeoutMilliseconds = 10;
        private const int copyMessageBatchSize = 20;

        private readonly IMailApplication application;
        private readonly ILogger logger;
        private readonly IDispatcher dispatcher;
        private readonly IApplicationState appState;
        private readonly List<IBinding> bindings = new();
        private IGlobalCommands globalCommands;
        private CancellationTokenSource cancellationTokenSource;
        private string folderName;
        private string accountName;
        private MailAccountItemViewModel selectedMailAccountItem;
        private MailAccountItemViewModel highlightItem;

        public MailFoldersTreeViewModel(
            IMailApplication application,
            IApplicationState appState,
            ILogger logger,
            IDispatcher dispatcher,
            IComposeWindowService composeWindowService,
            IGlobalCommands globalCommands,
            Func<AccountType, ITreeViewDataSource> treeViewDataSourceFactory,
            IExceptionHelper exceptionHelper)
            : base(exceptionHelper)
        {
            this.logger = logger;
            this.dispatcher = dispatcher;
            this.appState = appState;
            this.globalCommands = globalCommands;
            // The factory is called with AccountType.Mail, and the code below relies on getting a
            // MailTreeViewDataSource back from it.
            DataSource = treeViewDataSourceFactory(AccountType.Mail);
             
            // This is an 'as' cast, so any other data source type gives null here, and the
            // BindProperty call below then throws. GetInbox, GetRoot and GetFolder use the same
            // cast.
            var mailDataSource = DataSource as MailTreeViewDataSource;
            // Two-way binding: the view model's selection is pushed into the data source (the
            // tree), and a folder picked in the tree comes back to it. Dispose detaches it.
            bindings.Add(mailDataSource.BindProperty(p => p.SelectedMailAccountItemViewModel).ToProperty(this, p => p.SelectedMailAccountItem, mode: Mode.TwoWay));

            this.application = application;
            cancellationTokenSource = new CancellationTokenSource();

            // IsActive is set to true at creation and nothing here changes it afterwards.
            NewMailCommand = new DelegateCommand<Account>(OnNewMail) { IsActive = true };
        }

        public DelegateCommand<Account> NewMailCommand { get; set; }

        public InteractionRequest<object, bool> OpenComposeEmailWindowInteraction { get; } = new InteractionRequest<object, bool>();

        public ITreeViewDataSource DataSource { get; }

        public DelegateCommand<MailMessagesMoveContext> OnMailMessagesDroppedCommand { get; set; }

        /// <summary>
        /// Picks the account for a new message: first the selected tree item's account, then the
        /// first user account. First() throws if UserAccounts is empty. The result is null only
        /// when the chosen mail account is null.
        /// </summary>
        private Account GetAccountForNewMail()
        {
            IMailAccount account = null;
            if (SelectedMailAccountItem != null)
            {
                account = SelectedMailAccountItem.MailAccount;
            }

            if (account == null)
            {
                var accountModel = application.UserAccounts.First();
                account = application.GetMailAccount(accountModel);
            }

            return account?.Account;
        }

        public async Task CreateNewMail(Account account)
        {
            // An account passed by the caller wins. A null one falls back to the selected account
            // or the first one. If no account comes out of that, no compose window is requested.
            var sourceAccount = account ?? GetAccountForNewMail();
            if (sourceAccount != null)
            {
                await OpenComposeEmailWindowInteraction.RaiseAsync(
                    new ComposeNewMailNotification
                    {
                        MailMessageDataContext = null,
                        SourceAccount = sourceAccount
                    });
            }
        }

        private void OnNewMail(Account account)
        {
            // Command handlers are synchronous, so the task runs fire-and-forget, and Forget
            // passes any failure to the logger.
            CreateNewMail(account).Forget(logger);
        }

        public string FolderName
        {
            get { return folderName; }
            set
            {
                if (folderName != value)
                {
                    folderName = value;
                    RaisePropertyChanged();
                }
            }
        }

        public string AccountName
        {
            get { return accountName; }
            set
            {
                if (accountName != value)
                {
                    accountName = value;
                    RaisePropertyChanged();
                }
            }
        }

        /// <summary>
        /// Starts the open without awaiting it. Faults that escape OpenFolderAsync are logged by
        /// the OnlyOnFaulted continuation, and no other outcome is observed.
        /// </summary>
        private void SelectFolder(MailAccountItemViewModel accountItem)
        {
            _ = OpenFolderAsync(accountItem).ContinueWith(
                t =>
                {
                    logger.LogError(t.Exception);
                }, TaskContinuationOptions.OnlyOnFaulted);
        }

        /// <summary>
        /// Remote folders are opened by their Id. An item marked IsLocal opens the account's inbox
        /// instead. A null item does nothing.
        /// </summary>
        private async Task OpenFolder(MailAccountItemViewModel accountItem) 
        {
            if (accountItem != null)
            {
                if (!accountItem.IsLocal)
                {
                    await accountItem.MailAccount.OpenFolder(accountItem.Id);
                }
                else
                {
                    await accountItem.MailAccount.OpenInbox();
                }              
            }
        }

        public MailAccountItemViewModel GetInbox(Account account)
        {
            var mailDataSource = DataSource as MailTreeViewDataSource;
            return mailDataSource.GetInbox(account);
        }

        public MailAccountItemViewModel GetRoot(Account account)
        {
            var mailDataSource = DataSource as MailTreeViewDataSource;
            return mailDataSource.GetRoot(account);
        }

        public MailAccountItemViewModel GetFolder(Account account, ulong folderId)
        {
            var mailDataSource = DataSource as MailTreeViewDataSource;
            return mailDataSource.GetFolder(account, folderId);
        }

        /// <summary>
        /// Assigning SelectedMailAccountItem starts the folder open through its setter. When the
        /// data source has no inbox for the account, the selection stays as it was and false is
        /// returned.
        /// </summary>
        public bool TrySelectInbox(Account account)
        {
            bool result = false;
            var accountItem = GetInbox(account);
            if (accountItem != null)
            {
                SelectedMailAccountItem = accountItem;
                result = true;
            }

            return result;
        }

        /// <summary>
        /// Same as TrySelectInbox, but for the account's root item. Selecting a root leaves
        /// FolderName null.
        /// </summary>
        public bool TrySelectRoot(Account account)
        {
            var result = false;
            var accountItem = GetRoot(account);
            if (accountItem != null)
            {
                SelectedMailAccountItem = accountItem;
                result = true;
            }

            return result;
        }

        private async Task OpenFolderAsync(MailAccountItemViewModel accountItem)
        {
            if (accountItem != null)
            {
                // SelectedMailAccountItem is still the old item here. The setter calls
                // SelectFolder before it stores the new value, and this method runs synchronously
                // up to its first await.
                var oldAccountItem = SelectedMailAccountItem;

                // Account root items show no folder name, only the account address.
                FolderName = accountItem is MailAccountRootViewModel ? null : accountItem.Name;
                var newAccount = accountItem.MailAccount;
                AccountName = newAccount.MailAddress;

                // The task starts here and is awaited only later, so the folder open and the old
                // account's inbox open run at the same time.
                var openFolderTask = OpenFolder(accountItem);

                // Usually if a message is open in an external window,
                // the previously selected account should be kept open
                var oldAccount = oldAccountItem?.MailAccount;
                Task openInboxTask = null;
                // The old account goes back to its inbox only when the selection moves to a
                // different account object. Moving between folders of one account skips it.
                if (oldAccount != null  && oldAccount != newAccount)
                {
                    openInboxTask = oldAccountItem?.MailAccount?.OpenInbox();
                }

                try
                {
                    // A null openInboxTask is replaced by a completed task because WhenAll does not accept
                    // null entries.
                    await Task.WhenAll(openFolderTask, openInboxTask ?? Task.CompletedTask);
                }
                catch (Exception ex)
                {
                    // WhenAll rethrows one of the failures, which is logged and swallowed. Only
                    // exceptions raised before this try reach the continuation in SelectFolder.
                    logger.LogError(ex);
                }
            }
            else
            {
                // A null selection clears both labels, and no folder is opened.
                AccountName = null;
                FolderName = null;
            }
        }

        public void Dispose()
        {
            bindings.ForEach(b => b.Detach());
        }

        /// <summary>
        /// When the selection changes, the setter records the old item as PreviouslySelectedItem,
        /// clears the highlight for a non-null value and starts opening the new item. The order
        /// matters: SelectFolder runs before the field is assigned, so OpenFolderAsync can still
        /// read the old item.
        /// </summary>
        public MailAccountItemViewModel SelectedMailAccountItem
        {
            get { return selectedMailAccountItem; }
            set
            {
                if (selectedMailAccountItem != value)
                {
                    if (selectedMailAccountItem != null)
                    {
                        // Clearing the selection to null keeps PreviouslySelectedItem pointing at
                        // the last non-null item. For example, A, then null, then B leaves A as
                        // the previous item.
                        PreviouslySelectedItem = selectedMailAccountItem;
                    }

                    if (value != null)
                    {
                        // Only a real selection removes the highlight. Setting the selection to
                        // null leaves any highlighted item as it is.
                        HighlightItem = null;
                    }

                    SelectFolder(value);
                    selectedMailAccountItem = value;
                    RaisePropertyChanged();
                }
            }
        }

        public MailAccountItemViewModel PreviouslySelectedItem { get; private set; }

        /// <summary>
        /// Keeps at most one item flagged through this property. The old item's IsHighlighted is
        /// turned off before the new item's is turned on.
        /// </summary>
        public MailAccountItemViewModel HighlightItem
        {
            get { return highlightItem; }
            set
            {
                if (highlightItem != value)
                {
                    if (highlightItem != null)
                    {
                        highlightItem.IsHighlighted = false;
                    }

                    highlightItem = value;
                    if (highlightItem != null)
                    {
                        highlightItem.IsHighlighted = true;
                    }

                    RaisePropertyChanged();
                }
            }
        }
    }
}
