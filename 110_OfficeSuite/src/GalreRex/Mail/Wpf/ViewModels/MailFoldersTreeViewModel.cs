/*
 * Backs the mail folder tree: it fills the tree data source with the application's mail accounts
 * when the view loads, tracks the selected account or folder, and opens compose windows for new
 * mail. Selecting a tree item updates AccountName and FolderName and opens the chosen folder on
 * its account; when the selection moves to a different account, the previous account is switched
 * back to its inbox. Folder opening runs as a task that is not awaited, and its faults are logged,
 * not shown. Commands and dialog interactions are created in the constructor for the view to bind.
 */
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using GalreRex.Mail.Core;
using GalreRex.Mail.Core.Interfaces;
using GalreRex.Mail.Core.Storage;
using GalreRex.Mail.Wpf.Controls.TreeView;
using GalreRex.Mail.Common.Enums;
using GalreRex.Mail.Common.Interfaces;
using GalreRex.Mail.Storage.Entities;
using GalreRex.Mail.Wpf.Core;
using GalreRex.Mail.Wpf.Utils;
using OfficeSuite.Organizer.Wpf.Events;
using GalreRex.Mail.Wpf.Extensions;
using GalreRex.Organizer.Storage.Interfaces;
using GalreRex.Organizer.Storage.Entities;
using GalreRex.Framework;
using GalreRex.Framework.Extensions;
using GalreRex.Framework.Wpf.Prism.Dialogs;
using System;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows.Input;
using GalreRex.Framework.Wpf;
using System.Threading;
using GalreRex.Framework.Wpf.Prism;
using MiraLor = GalreRex.Framework;

namespace GalreRex.Mail.Wpf.ViewModels
{
    public class MailFoldersTreeViewModel :  ViewModelHandling
    {
        #region fields

        private const int bufferingTimeoutMilliseconds = 10;
        private const int copyMessageBatchSize = 20;

        private readonly IApplication application;        
        private readonly ILogger logger;
        private readonly IDispatcher dispatcher;

        private readonly IMessageBroker messageBroker;
        private readonly IApplicationState appState;
        
        private readonly IDbChangeObservable dbChangeObservable;
        private readonly MiraLor.Localization.ILocalization localization;
        
        private IGlobalCommands globalCommands;

        private CancellationTokenSource cancellationTokenSource;

        private ITreeViewDataSource dataSource;
        private string folderName;
        private string accountName;
        private AccountItemViewModel selectedMailAccountItem;

        public RelayCommand NewMailCommand { get; set; }

        public ICommand OnLoadedCommand { get; set; }

        public RelayCommand<MailMessagesMoveContext> OnMailMessagesDroppedCommand { get; set; }

        public IClosableDialogInteraction CopyInteraction { get; private set; }

        public IConfirmationDialogInteraction DeleteConfirmationInteraction { get; private set; }

        public IOpenComposeEmailWindowInteraction OpenComposeEmailWindowInteraction { get; private set; }

        /// <summary>
        /// The inherited MessengerInstance and the messageBroker field are set to the same broker,
        /// so messages sent either way go through one instance.
        /// </summary>
        public MailFoldersTreeViewModel(IApplication application,
                                        IApplicationState appState,
                                        ILogger logger,
                                        IMessageBroker messageBroker,
                                        IDispatcher dispatcher,
                                        IDbChangeObservable dbChangeObservable,
                                        IGlobalCommands globalCommands,
                                        MiraLor.Localization.ILocalization localization,
                                        ITreeViewDataSource treeViewDataSource, 
                                        IExceptionHelper exceptionHelper) : base(exceptionHelper)
        {
            MessengerInstance = messageBroker;
            this.messageBroker = messageBroker;
            this.logger = logger;
            this.dispatcher = dispatcher;
            this.appState = appState;
            this.globalCommands = globalCommands;

            this.dbChangeObservable = dbChangeObservable;
            this.localization = localization;
            this.dataSource = treeViewDataSource;
                                                            
            this.application = application;
            cancellationTokenSource = new CancellationTokenSource();

            //commands
            NewMailCommand = new RelayCommand(OnNewMail);
            OnLoadedCommand = new RelayCommand(OnLoaded);
            CopyInteraction = new ClosableDialogInteraction();
            DeleteConfirmationInteraction = new ConfirmationDialogInteraction();
            OpenComposeEmailWindowInteraction = new OpenComposeEmailWindowInteraction();
        }

        

        #endregion

        #region properties

        public ITreeViewDataSource DataSource
        {
            get
            {
                return dataSource;
            }
            set
            {
            }
        }

        #endregion

        private void OnNewMail()
        {
            try
            {
                // Falls back to the first of application.Accounts when nothing is selected or the
                // selected item has no mail account.
                IMailAccount selectedAccount = null;
                if(SelectedMailAccountItem != null)
                {
                    selectedAccount = SelectedMailAccountItem.MailAccount;
                }                

                if(selectedAccount == null)
                {
                    // First throws when there are no accounts; the catch below logs that and no
                    // compose window opens.
                    var firstAccount = application.Accounts.First();
                    selectedAccount = application.GetMailAccount(firstAccount);
                }

                // A null MailMessageDataContext asks for a blank new message, sent from the chosen
                // account's Account entity.
                this.OpenComposeEmailWindowInteraction.ShowComposeWindowNewMail(new ComposeNewMailNotification()
                                                                                {
                                                                                    MailMessageDataContext = null,
                                                                                    SourceAccount = selectedAccount?.Account
                                                                                });
            }
            catch (Exception ex)
            {
                logger.LogException(ex);
            }
            
        }

        /// <summary>
        /// Delegates directly to the data source; no selection or name state is touched.
        /// </summary>
        public void LoadData()
        {
            DataSource.LoadData();
        }
        #region public methods

        
        public override void Cleanup()
        {
        }
        
        #endregion

        #region private methods
        private void OnLoaded()
        {
            // The folder name is cleared before accounts are added, so the header shows no folder
            // until a selection is made.
            FolderName = null;

            try
            {                               
                // Exceptions thrown while adding accounts are logged, leaving the tree with the
                // accounts added before the failure.
                PopulateTreeViewAsync();                
            }
            catch (Exception ex)
            {
                logger.LogException(ex);
            }
        }

        public string FolderName
        {
            get { return folderName; }
            set
            {
                // Notifies only on a real change; AccountName below follows the same rule.
                if (folderName != value)
                {
                    folderName = value;
                    RaisePropertyChanged("FolderName");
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
                    RaisePropertyChanged("AccountName");
                }
            }
        }

        private void SelectFolder(AccountItemViewModel accountItem)
        {
            // Fire-and-forget: the setter does not wait, and this continuation runs only if the
            // task faults, logging its AggregateException.
            this.SelectFolderAsync(accountItem).ContinueWith((t) => logger.LogException(t.Exception), 
                                                             System.Threading.Tasks.TaskContinuationOptions.OnlyOnFaulted);
        }

        
        /// <summary>
        /// A local item opens its account's inbox, not a folder by Id; a null item does nothing.
        /// </summary>
        private async System.Threading.Tasks.Task OpenFolder(AccountItemViewModel accountItem)
        {            
            if (accountItem != null)
            {
                if (!accountItem.IsLocal)
                {
                    await accountItem.MailAccount.OpenFolder(accountItem.Id, default(System.Threading.CancellationToken));                   
                }
                else
                {
                    await accountItem.MailAccount.OpenInbox(default(CancellationToken));
                }
                
            }
        }



        private async System.Threading.Tasks.Task SelectFolderAsync(AccountItemViewModel accountItem)
        {
            if (accountItem != null)
            {
                // SelectedMailAccountItem still holds the previous selection here, because the
                // setter calls SelectFolder before storing the new value and this method runs
                // synchronously up to its first await.
                var oldAccountItem = SelectedMailAccountItem;
                
                // An account root node clears FolderName, so only real folders show a name.
                FolderName = accountItem is AccountRootViewModel ? null : accountItem.Name;

                var mailAccount = accountItem.MailAccount;
                AccountName = mailAccount.MailAddress;

                var mailFolderTask = OpenFolder(accountItem);

                var oldMailAccount = oldAccountItem?.MailAccount;

                System.Threading.Tasks.Task inboxTask = null;
                // Example: moving from a folder on account A to a folder on account B opens B's
                // folder and A's inbox at the same time; staying within one account opens only the
                // new folder.
                if (oldMailAccount != null && oldMailAccount != mailAccount)
                {
                    inboxTask = oldAccountItem?.MailAccount.OpenInbox(default(System.Threading.CancellationToken));
                }

                try
                {
                    // CompletedTask stands in when no inbox switch is needed, so WhenAll always
                    // gets two tasks; a failure from either is logged here.
                    await System.Threading.Tasks.Task.WhenAll(mailFolderTask, inboxTask ?? System.Threading.Tasks.Task.CompletedTask);
                }
                catch (Exception ex)
                {
                    logger.LogException(ex);
                }
            }
            else
            {
                // Clearing the selection clears both names.
                AccountName = null;
                FolderName = null;
            }
        }

        private void PopulateTreeViewAsync()
        {
            // Each mail account becomes a node in the data source, in the order
            // application.MailAccounts returns them.
            foreach(var mailAccount in this.application.MailAccounts)
            {
                DataSource.AddAccount(mailAccount);
            }
        }

       
        public AccountItemViewModel SelectedMailAccountItem
        {
            get
            {
                return selectedMailAccountItem;
            }
            set
            {
                // SelectFolder runs before the field is assigned so SelectFolderAsync can read the
                // old selection; assigning first would make the old and new items equal and skip
                // the inbox switch.
                if(selectedMailAccountItem != value)
                {                    
                    SelectFolder(value);                    
                    selectedMailAccountItem = value;                                            
                    RaisePropertyChanged("SelectedMailAccountItem");
                }
            }
        }

        #endregion
    }    
}
