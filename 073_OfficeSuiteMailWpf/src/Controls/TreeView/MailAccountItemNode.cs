/*
 * Backs one node of the mail account tree: the account root or one of its folders. It exposes
 * Prism commands for emptying trash, deleting or marking all mails, copying, moving and pasting
 * messages, connecting a calendar, opening settings and choosing the default account. Whether a
 * message list may be dropped is decided per message in CanDrop, combined in GetDropOptions and
 * reused by the copy, move and paste commands. Message copies and moves are grouped by source
 * folder, run under TaskProgress with a progress dialog, and then start the account's command
 * queue. Dropped folder nodes are moved under this folder instead. Siblings sort by special-folder
 * rank and then by name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using QuareFen.Core.Contracts.Interfaces;
using QuareFen.Wpf.Dialogs;
using QuareFen.Wpf.InteractionRequest;
using OfficeSuite.Controls.Wpf.SharpTreeView;
using OfficeSuite.DragAndDrop.Wpf;
using OfficeSuite.Framework;
using OfficeSuite.Framework.Wpf;
using OfficeSuite.Mail.Common.DataTransfer;
using OfficeSuite.Mail.Core;
using OfficeSuite.Mail.Storage.Entities;
using OfficeSuite.Organizer.Common;
using OfficeSuite.Organizer.Common.Data;
using OfficeSuite.Organizer.Common.Enums;
using OfficeSuite.Organizer.Common.Interfaces;
using OfficeSuite.Organizer.Configuration;
using OfficeSuite.Organizer.Core;
using OfficeSuite.Organizer.Core.Tasks;
using OfficeSuite.Organizer.Wpf.Controls.TreeView;
using OfficeSuite.Organizer.Wpf.Core;
using OfficeSuite.Organizer.Wpf.Setup;
using OfficeSuite.Organizer.Wpf.Threading;
using OfficeSuite.Organizer.Wpf.Windows.Services;
using AsyncOperationType = OfficeSuite.Organizer.Wpf.Threading.AsyncOperationType;
using DropOptions = OfficeSuite.Organizer.Wpf.Controls.TreeView.DropOptions;
using ILogger = OfficeSuite.Framework.ILogger;
using MessageBoxResult = QuareFen.Wpf.Dialogs.MessageBoxResult;
using OfficeSuite.Organizer.Wpf.ServiceInterfaces;

namespace OfficeSuite.Mail.Wpf.Controls.TreeView
{
    /// <summary>
    /// Tree node whose view model is a MailAccountItemViewModel; most folder operations require the
    /// view model to also be a MailFolderViewModel and do nothing or are disabled otherwise.
    /// </summary>
    public class MailAccountItemNode : AccountItemNode
    {
        private readonly IGlobalSettings settings;
        private readonly IAccountHostDataProvider accountHostDataProvider;
        private readonly IAccountMigrationWindowService accountMigrationWindowService;
        private readonly IAccountSettingsWindowService accountSettingsWindowService;
        private readonly ISetDefaultAccountService setDefaultAccountService;
        private readonly IMailApplication application;
        private readonly Func<IMailAccount, Folder, MailFolderViewModel> mailFolderViewModelFactory;
        private readonly Func<IObserver<TreeEventArgs>, MailAccountItemViewModel, MailAccountItemNode> mailAccountNodeFactory;
        private readonly IClipboard clipboard;
        private readonly ShowProgressInteractionRequest showProgressInteractionRequest;

        /// <summary>
        /// Passed to the set-default service in OnSetDefaultExecutedExecuted as the channel for its
        /// confirmation dialog.
        /// </summary>
        public InteractionRequest<Notification, MessageBoxResult> ConfirmationDialogInteraction { get; } = new InteractionRequest<Notification, MessageBoxResult>();

        /// <summary>
        ///     Empty the trash command
        /// </summary>
        public Prism.Commands.DelegateCommand EmptyTrashCommand { get; set; }

        /// <summary>
        ///     Move the mail messages command
        /// </summary>
        public Prism.Commands.DelegateCommand<MailItemsInfo> MoveCommand { get; set; }

        /// <summary>
        ///     Copy the mail messages command
        /// </summary>
        public Prism.Commands.DelegateCommand<MailItemsInfo> CopyCommand { get; set; }

        /// <summary>
        ///     Delete all the mail messages
        /// </summary>
        public Prism.Commands.DelegateCommand DeleteAllMailsCommand { get; set; }

        /// <summary>
        ///     Mark all the folder mail messages as read
        /// </summary>
        public Prism.Commands.DelegateCommand MarkAllAsReadCommand { get; set; }

        /// <summary>
        ///     Paste the mail messages
        /// </summary>
        public Prism.Commands.DelegateCommand PasteCommand { get; set; }

        /// <summary>
        ///     Connect calendar command
        /// </summary>
        public Prism.Commands.DelegateCommand ConnectCalendarCommand { get; }

        /// <summary>
        ///     Execute Settings command
        /// </summary>
        public Prism.Commands.DelegateCommand OpenSettingsCommand { get; }

        /// <summary>
        ///     Set default account command
        /// </summary>
        public Prism.Commands.DelegateCommand SetDefaultCommand { get; }

        public MailAccountItemNode(ILogger logger, IGlobalSettings settings, IAccountHostDataProvider accountHostDataProvider, IAccountMigrationWindowService accountMigrationWindowService,
            IAccountSettingsWindowService accountSettingsWindowService, ISetDefaultAccountService setDefaultAccountService, IMailApplication application, Func<IMailAccount, Folder, MailFolderViewModel> mailFolderViewModelFactory,
            Func<IObserver<TreeEventArgs>, MailAccountItemViewModel, MailAccountItemNode> accountItemNodeFactory, IObserver<TreeEventArgs> treeObserver, IComparer<SharpTreeNode> comparer, MailAccountItemViewModel viewModel,
            IClipboard clipboard, ShowProgressInteractionRequest showProgressInteractionRequest)
            : base(logger, treeObserver, viewModel, comparer)
        {
            this.settings = settings;
            this.accountHostDataProvider = accountHostDataProvider;
            this.accountMigrationWindowService = accountMigrationWindowService;
            this.accountSettingsWindowService = accountSettingsWindowService;
            this.setDefaultAccountService = setDefaultAccountService;
            this.application = application;
            this.mailFolderViewModelFactory = mailFolderViewModelFactory;
            mailAccountNodeFactory = accountItemNodeFactory;
            this.clipboard = clipboard;
            this.showProgressInteractionRequest = showProgressInteractionRequest;
            // Starts with the expansion state kept on the view model, so a rebuilt node opens the
            // way it was left.
            IsExpanded = viewModel.IsExpanded;
            EmptyTrashCommand = new Prism.Commands.DelegateCommand(OnEmptyTrashCommandExecuted, OnEmptyTrashCommandCanExecute);
            MoveCommand = new Prism.Commands.DelegateCommand<MailItemsInfo>(OnMoveCommandExecuted, OnMoveCommandCanExecute);
            CopyCommand = new Prism.Commands.DelegateCommand<MailItemsInfo>(OnCopyCommandExecuted, OnCopyCommandCanExecute);
            PasteCommand = new Prism.Commands.DelegateCommand(OnPasteCommandExecuted, OnPasteCommandCanExecute);
            DeleteAllMailsCommand = new Prism.Commands.DelegateCommand(OnDeleteAllMailsExecuted, OnDeleteAllMailsCanExecute);
            MarkAllAsReadCommand = new Prism.Commands.DelegateCommand(OnMarkAllAsReadExecuted, OnMarkAllAsReadCanExecute);
            // These three commands have no can-execute delegate, so Prism treats them as always
            // enabled, and RaiseCanExecuteChanged below does not refresh them.
            ConnectCalendarCommand = new Prism.Commands.DelegateCommand(OnConnectCalendarExecuted);
            OpenSettingsCommand = new Prism.Commands.DelegateCommand(OnOpenSettingsExecuted);
            SetDefaultCommand = new Prism.Commands.DelegateCommand(OnSetDefaultExecutedExecuted);
            EditText = "New Folder";

            // Weak subscriptions keep the application and the migration service from holding
            // removed nodes alive, since nodes are taken out of Children without unsubscribing.
            WeakEventManager<IApplication, DefaultAccountChangedEventArgs>.AddHandler(application, nameof(IApplication.DefaultAccountChanged), OnDefaultAccountChanged);
            WeakEventManager<IAccountMigrationWindowService, EventArgs>.AddHandler(accountMigrationWindowService, nameof(accountMigrationWindowService.ValidAccountsCountChanged), OnValidAccountsCountChanged);
        }

        /// <summary>
        /// IsDefault is computed on each read, so a change notification is enough to make bindings
        /// pick up the new default.
        /// </summary>
        private void OnDefaultAccountChanged(object sender, DefaultAccountChangedEventArgs args)
        {
            RaisePropertyChanged(nameof(IsDefault));
        }

        private void OnCopyCommandExecuted(MailItemsInfo mailItemsInfo)
        {
            ExecuteCopyOrMoveMailMessagesWithReporting(mailItemsInfo, true, AsyncOperationType.Copy);
        }

        /// <summary>
        /// Copy is enabled only when every message in the list passes CanDrop; a null list gives
        /// false.
        /// </summary>
        private bool OnCopyCommandCanExecute(MailItemsInfo mailItemsInfo)
        {
            return CanDropMailMessages(mailItemsInfo).CanCopy;
        }

        /// <summary>
        /// Move also requires that no message already sits in this folder.
        /// </summary>
        private bool OnMoveCommandCanExecute(MailItemsInfo mailItemsInfo)
        {
            return CanDropMailMessages(mailItemsInfo).CanMove;
        }

        private void OnMoveCommandExecuted(MailItemsInfo mailItemsInfo)
        {
            ExecuteCopyOrMoveMailMessagesWithReporting(mailItemsInfo, false, AsyncOperationType.Move);
        }

        /// <summary>
        /// Asks for confirmation with the folder name, then clears the child nodes and deletes
        /// subfolders and their content in the background with progress; failures are logged
        /// through Forget.
        /// </summary>
        private void OnEmptyTrashCommandExecuted()
        {
            var node = this;

            if (AskForConfirmation(TreeEventType.EmptyTrashFolderConfirmation, ViewModel.Name))
            {
                // OnEmptyTrashCommandCanExecute returns true only for a MailFolderViewModel, so
                // this cast relies on that check having passed.
                MailFolderViewModel viewModel = node.ViewModel as MailFolderViewModel;
                // Child nodes are removed at once, before the asynchronous delete finishes, so the
                // tree does not wait on storage.
                node.Children.Clear();
                TaskProgress.Track(async (progressReportObserver, progressReportCancellationToken) => await viewModel.DeleteAllSubfoldersAndTheirContent(progressReportObserver, progressReportCancellationToken), AsyncOperationType.Delete,
                        showProgressInteractionRequest)
                    .Forget(Logger);
            }
        }

        /// <summary>
        /// Hides the base property with a typed cast; yields null if the base view model is some
        /// other type.
        /// </summary>
        public new MailAccountItemViewModel ViewModel => base.ViewModel as MailAccountItemViewModel;

        /// <summary>
        /// Enabled only for a Trash or Junk folder that has messages or child nodes; for example,
        /// an empty trash with one subfolder still returns true.
        /// </summary>
        private bool OnEmptyTrashCommandCanExecute()
        {
            if (ViewModel.IsTrash || ViewModel.IsJunk)
            {
                if (ViewModel is MailFolderViewModel)
                {
                    return ((ViewModel as MailFolderViewModel).HasMessages || HasChildren);
                }
            }

            return false;
        }

        public override IDropContext GetDropContext(DragEventArgs eventArgs)
        {
            return new MailMessagesDropContext(this, GetMailMessageDropData(eventArgs));
        }

        /// <summary>
        /// Reads the message list from the clipboard; null data, data that fails the copy rules, or
        /// an exception (logged) all give false.
        /// </summary>
        public bool CanPasteMessages()
        {
            bool isPaste = false;

            try
            {
                MailItemsInfo pastedMessages = clipboard.GetData<MailItemsInfo>(OrganizerDataFormats.MailMessageListData.Name);
                bool dropOptions = CanDropMailMessages(pastedMessages).CanCopy;
                isPaste = pastedMessages != null && dropOptions;
            }
            catch (Exception e)
            {
                Logger.LogError(e);
            }

            return isPaste;
        }

        private bool OnPasteCommandCanExecute()
        {
            return CanPasteMessages();
        }

        /// <summary>
        /// Pasting always copies, so the messages stay in their source folders; clipboard errors
        /// are logged and nothing is started.
        /// </summary>
        public void PasteMessages()
        {
            try
            {
                MailItemsInfo messagesInfo = clipboard.GetData<MailItemsInfo>(OrganizerDataFormats.MailMessageListData.Name);

                ExecuteCopyOrMoveMailMessagesWithReporting(messagesInfo, true, AsyncOperationType.Copy);
            }
            catch (Exception e)
            {
                Logger.LogError(e);
            }
        }

        private void OnPasteCommandExecuted()
        {
            PasteMessages();
        }

        /// <summary>
        /// Returns true only for a folder the user confirmed; the node is detached from its parent
        /// before the asynchronous delete completes.
        /// </summary>
        private bool TryDeletePermanently()
        {
            bool result = false;

            if (ViewModel is MailFolderViewModel viewModel && AskForConfirmation(TreeEventType.DeleteMailFolderPermanently, ViewModel.Name))
            {
                Parent.Children.Remove(this);
                viewModel.Delete().Forget(Logger);
                result = true;
            }

            return result;
        }

        /// <summary>
        /// A folder inside the trash (at any depth) is deleted permanently with its own
        /// confirmation; any other folder is moved to the trash after confirmation. Non-folder view
        /// models are ignored.
        /// </summary>
        protected override void OnDeleteCommandExecuted()
        {
            if (ViewModel is MailFolderViewModel viewModel)
            {
                if (IsUnderTrash)
                {
                    TryDeletePermanently();
                    return;
                }

                if (AskForConfirmation(TreeEventType.MoveMailFolderToTrash, ViewModel.Name))
                {
                    Parent.Children.Remove(this);
                    viewModel.MoveToTrash().Forget(Logger);
                }
            }
        }


        protected override void OnDeletePermanentlyCommandExecuted()
        {
            TryDeletePermanently();
        }

        /// <summary>
        /// The trash folder itself cannot be deleted, but folders beneath it can if deletable.
        /// </summary>
        protected override bool OnDeleteCommandCanExecute()
        {
            return !ViewModel.IsTrash && ViewModel.IsDeletable;
        }

        /// <summary>
        /// Orders by special-folder rank first, then by name. Example: Inbox (0) against Drafts (3)
        /// gives -1; two plain folders "Alpha" and "Beta" both rank 6 and fall back to the name
        /// comparison. Any node that is not an AccountItemNode makes this one sort after it.
        /// </summary>
        public override int CompareTo(SharpTreeNode other)
        {
            if (other is AccountItemNode otherFolder)
            {
                if (GetSpecialFolderIndexOf(ViewModel) > GetSpecialFolderIndexOf(otherFolder.ViewModel))
                {
                    return 1;
                }
                if (GetSpecialFolderIndexOf(ViewModel) < GetSpecialFolderIndexOf(otherFolder.ViewModel))
                {
                    return -1;
                }

                return ViewModel.Name.CompareTo(otherFolder.ViewModel.Name);
            }

            return 1;
        }

        /// <summary>
        /// Ranks Inbox 0, Sent 1, Trash 2, Drafts 3, Junk 4, Archive 5 and everything else 6; the
        /// account root also ranks 0 and null ranks 6. The first matching flag wins, so a folder
        /// flagged both Sent and Trash ranks 1.
        /// </summary>
        private int GetSpecialFolderIndexOf(AccountItemViewModel accountItem)
        {
            if (accountItem != null && !(accountItem is MailAccountRootViewModel))
            {
                MailAccountItemViewModel mailAccountItem = accountItem as MailAccountItemViewModel;

                if (mailAccountItem.IsInbox)
                {
                    return 0;
                }

                if (mailAccountItem.IsSent)
                {
                    return 1;
                }

                if (mailAccountItem.IsTrash)
                {
                    return 2;
                }

                if (mailAccountItem.IsDrafts)
                {
                    return 3;
                }

                if (mailAccountItem.IsJunk)
                {
                    return 4;
                }

                if (mailAccountItem.IsArchive)
                {
                    return 5;
                }
            }
            else if (accountItem is MailAccountRootViewModel)
            {
                return 0;
            }

            return 6;
        }

        /// <summary>
        /// Icons appear only for nodes whose view model is a MailFolderViewModel.
        /// </summary>
        public override bool ShowIcon => ViewModel is MailFolderViewModel;

        /// <summary>
        /// Walks up the parents recursively: true if this node or any ancestor is the trash. The
        /// walk stops at the first parent that is not a MailAccountItemNode.
        /// </summary>
        public bool IsUnderTrash
        {
            get
            {
                return ViewModel.IsTrash || (Parent as MailAccountItemNode)?.IsUnderTrash == true;
            }
        }

        protected override string DropObjectFormat => OrganizerDataFormats.MailMessageListData.Name;

        /// <summary>
        /// Batch deletion without confirmation: nodes under the trash are deleted permanently,
        /// others moved to the trash, and non-deletable or non-folder nodes are skipped. Unlike
        /// OnDeleteCommandExecuted, the nodes are not removed from their parents here.
        /// </summary>
        public override void Delete(SharpTreeNode[] nodes)
        {
            foreach (MailAccountItemNode node in nodes.OfType<MailAccountItemNode>())
            {
                if (node.IsUnderTrash)
                {
                    if (node.ViewModel is MailFolderViewModel viewModel && viewModel.IsDeletable)
                    {
                        viewModel.Delete().Forget(Logger);
                    }
                }
                else
                {
                    if (node.ViewModel is MailFolderViewModel viewModel && viewModel.IsDeletable)
                    {
                        viewModel.MoveToTrash().Forget(Logger);
                    }
                }

            }
        }

        /// <summary>
        /// Combines CanDrop over all messages with AND, stopping early once both flags are false.
        /// Example: two messages, one already in this folder, give copy true and move false. A null
        /// or non-MailItemsInfo object gives false for both; an empty message list gives true for
        /// both.
        /// </summary>
        protected override DropOptions GetDropOptions(object dropObject)
        {
            MailItemsInfo mailMsgInfo = dropObject as MailItemsInfo;
            bool canCopy = true;
            bool canMove = true;

            if (mailMsgInfo == null)
            {
                return new DropOptions(false, false);
            }

            foreach (MailMessagesInfo message in mailMsgInfo.MessagesInfo)
            {
                DropOptions options = CanDrop(message);

                if (!options.CanCopy)
                {
                    canCopy = false;
                }

                if (!options.CanMove)
                {
                    canMove = false;
                }

                if (canCopy == false && canMove == false)
                {
                    break;
                }
            }

            return new DropOptions(canCopy, canMove);
        }

        private void OnOpenSettingsExecuted()
        {
            accountSettingsWindowService.ShowDialog(ViewModel.MailAccount.Account);
        }

        /// <summary>
        /// SetDefault is not awaited, so this notification can fire before the default changes;
        /// OnDefaultAccountChanged raises it again when the application reports the change.
        /// </summary>
        private void OnSetDefaultExecutedExecuted()
        {
            setDefaultAccountService.SetDefault(ViewModel.MailAccount, ConfirmationDialogInteraction)
                .Forget(Logger);
            RaisePropertyChanged(nameof(IsDefault));

        }

        public bool IsDefault
        {
            get
            {
                // Compares account ids; false when no default account is set.
                return application.DefaultAccount != null && application.DefaultAccount.Id == ViewModel.MailAccount.Account.Id;
            }
        }

        /// <summary>
        /// Trash and Junk are excluded here because they use EmptyTrashCommand; other folders need
        /// at least one message.
        /// </summary>
        private bool OnDeleteAllMailsCanExecute()
        {
            return !ViewModel.IsTrash && !ViewModel.IsJunk && ViewModel is MailFolderViewModel && (ViewModel as MailFolderViewModel).HasMessages;
        }

        private void OnDeleteAllMailsExecuted()
        {
            var node = this;
            // Unlike emptying trash, child folder nodes are left in place; only the mails are
            // deleted in the background with progress.
            if (AskForConfirmation(TreeEventType.DeleteAllMails, ViewModel.Name))
            {
                MailFolderViewModel viewModel = node.ViewModel as MailFolderViewModel;
                TaskProgress.Track(async (progressReportObserver, progressReportCancellationToken) => await viewModel?.DeleteAllMailsAsync(progressReportObserver, progressReportCancellationToken), AsyncOperationType.Delete,
                        showProgressInteractionRequest)
                    .Forget(Logger);
            }
        }

        /// <summary>
        /// Only folders can be marked; enabled while the unread count is non-zero.
        /// </summary>
        private bool OnMarkAllAsReadCanExecute()
        {
            if (ViewModel is not MailFolderViewModel)
            {
                return false;
            }

            return (ViewModel as MailFolderViewModel).UnreadMessagesCount != 0;
        }

        private void OnMarkAllAsReadExecuted()
        {
            ViewModel.MarkAllAsRead()
                .Forget(Logger);
        }

        private void OnConnectCalendarExecuted()
        {
            accountMigrationWindowService.ShowDialog(ViewModel.MailAccount.Account);
        }

        /// <summary>
        /// True only when host data has a calendar match for the mail address and the account is in
        /// the application's accounts-to-migrate list; refreshed by OnValidAccountsCountChanged.
        /// </summary>
        public bool CanConnectCalendar
        {
            get
            {
                return accountHostDataProvider.HasCalendarHostDataMatch(ViewModel.MailAccount.MailAddress) &&
                       ViewModel.Application.AccountsToMigrate.Contains(ViewModel.MailAccount.Account);
            }
        }

        /// <summary>
        /// Refreshes only the parameterless commands; Move and Copy take a parameter and are not
        /// refreshed here.
        /// </summary>
        public override void RaiseCanExecuteChanged()
        {
            MarkAllAsReadCommand.RaiseCanExecuteChanged();
            DeleteAllMailsCommand.RaiseCanExecuteChanged();
            EmptyTrashCommand.RaiseCanExecuteChanged();
            PasteCommand.RaiseCanExecuteChanged();
        }

        private DropOptions CanDrop(MailMessagesInfo message)
        {
            // A message can be dropped only when all of these hold: it belongs to this account,
            // the target is not the account root, the target is not local unless the account is
            // POP3, neither the source folder nor the target has LocalOnly, and the target is a
            // non-placeholder folder. The last check also fails when the view model is not a
            // MailFolderViewModel.
            bool canDrop = (message != null &&
                            message.AccountId == ViewModel.MailAccount.Account.Id &&
                            !(ViewModel is MailAccountRootViewModel) &&
                            (!ViewModel.IsLocal || ViewModel.MailAccount is IPop3Account) &&
                            !message.FolderFlags.HasFlag(FolderFlags.LocalOnly) &&
                            !ViewModel.FolderFlags.HasFlag(FolderFlags.LocalOnly) &&
                            (ViewModel as MailFolderViewModel)?.IsPlaceholder == false);

            // Moving also requires a different source folder: a message with FolderId 42 dropped
            // on folder 42 can be copied but not moved.
            bool canMove = canDrop && !(message.FolderId == ViewModel.Id);

            return new DropOptions(canDrop, canMove);
        }

        /// <summary>
        /// Returns the message list stored under the mail message list format, or null when the
        /// drag carries none.
        /// </summary>
        public MailItemsInfo GetMailMessageDropData(DragEventArgs e)
        {
            return e.Data.GetData<MailItemsInfo>(OrganizerDataFormats.MailMessageListData.Name);
        }

        public DropOptions CanDropMailMessages(MailItemsInfo mailItemsInfo)
        {
            return GetDropOptions(mailItemsInfo);
        }

        /// <summary>
        /// Runs the copy or move under TaskProgress with the progress dialog and does not wait;
        /// failures are logged through Forget.
        /// </summary>
        private void ExecuteCopyOrMoveMailMessagesWithReporting(MailItemsInfo mailItemsInfo, bool isCopy, AsyncOperationType operationType)
        {
            TaskProgress.Track(async (progressReportObserver, progressReportCancellationToken) => await CopyOrMoveMailMessagesAsync(mailItemsInfo, isCopy, progressReportObserver, progressReportCancellationToken), operationType,
                    showProgressInteractionRequest)
                .Forget(Logger);
        }

        /// <summary>
        /// Groups message ids by source folder and issues one copy or move call per group, all
        /// running at once. Example: (F1,m1), (F2,m2), (F1,m3) give two calls: F1 with [m1,m3] and
        /// F2 with [m2]. Nothing happens when this node is not a folder.
        /// </summary>
        private async Task CopyOrMoveMailMessagesAsync(MailItemsInfo mailItemsInfo, bool isCopy, IProgressReportObserver progressReportObserver, CancellationToken cancellationToken)
        {
            if (ViewModel is MailFolderViewModel viewModel)
            {
                IEnumerable<IGrouping<ulong, ulong>> messagesGroupedByFolderId = mailItemsInfo.MessagesInfo.Select(tm => (tm.FolderId, tm.MessageId)).GroupBy(fg => fg.FolderId, fg => fg.MessageId);
                List<Task> tasks = new List<Task>();

                foreach (IGrouping<ulong, ulong> messages in messagesGroupedByFolderId)
                {
                    ulong[] messageIds = messages.ToArray();

                    if (isCopy)
                    {
                        tasks.Add(viewModel.CopyMessagesInThisFolderAsync(messages.Key, messageIds, progressReportObserver, cancellationToken));
                    }
                    else
                    {
                        tasks.Add(viewModel.MoveMessagesInThisFolderAsync(messages.Key, messageIds, progressReportObserver, cancellationToken));
                    }
                }

                // Waits for every group before continuing; if any task fails, the exception
                // propagates and the command queue is not started.
                await Task.WhenAll(tasks);

                // The account's queued commands start only after all copies or moves finish; the
                // queue is not awaited and its errors are only logged.
                ViewModel.MailAccount.ExecuteCommandsQueueAsync()
                    .Forget(Logger);
            }
        }

        /// <summary>
        /// Handles two payloads. A dragged array of tree nodes takes precedence and the method
        /// returns after it; otherwise a message list is copied or moved. Exceptions are logged and
        /// not rethrown.
        /// </summary>
        public override void Drop(DragEventArgs e, int index)
        {
            IDataObject data = e.Data;
            DragDropKeyStates keyStates = e.KeyStates;

            try
            {
                AccountItemNode[] nodesToMove = data.GetData(typeof(AccountItemNode[])) as AccountItemNode[];

                if (nodesToMove != null)
                {
                    string accountGuid = ViewModel.MailAccount.Account.Guid;


                    // Only folders from this same account, matched by account Guid, can be moved
                    // here; others are silently ignored.
                    IEnumerable<AccountItemNode> nodesToDrop = nodesToMove.Where(nd => nd.ViewModel.Account.Account.Guid == accountGuid);

                    // Lookups over the current children, built once before the loop, detect
                    // folders already placed here (by id) and name clashes (by name).
                    ILookup<string, MailAccountItemNode> nodesForMovingNames = Children.OfType<MailAccountItemNode>().ToLookup(item => item.ViewModel.Name);
                    ILookup<ulong, AccountItemNode> nodesForMovingIds = Children.OfType<AccountItemNode>().ToLookup(item => item.ViewModel.Id);


                    foreach (AccountItemNode nodeToDrop in nodesToDrop)
                    {
                        if (nodeToDrop.ViewModel is MailFolderViewModel mailNode)
                        {
                            if (!nodesForMovingIds.Contains(mailNode.Id))
                            {
                                if (nodesForMovingNames.Contains(mailNode.Name))
                                {
                                    // A name clash raises DuplicateFolderName for the tree to
                                    // report and marks the drop as having no effect.
                                    TreeObserver.OnNext(new TreeEventArgs() {EventType = TreeEventType.DuplicateFolderName});
                                    e.Effects = DragDropEffects.None;
                                }
                                else
                                {
                                    // The move is started without waiting.
                                    mailNode.MoveTo(ViewModel.Id).Forget(Logger);
                                }
                            }
                            else
                            {
                                // A folder that is already a direct child is not moved, and the
                                // drop reports no effect.
                                e.Effects = DragDropEffects.None;
                            }
                        }
                    }

                    return;
                }

                MailItemsInfo mailMessagesInfo = GetMailMessageDropData(e);
                if (mailMessagesInfo != null)
                {
                    // Only the overall CanDrop flag is checked here; the choice between copy and
                    // move comes from the keyboard.
                    bool canDrop = GetDropOptions(mailMessagesInfo).CanDrop;
                    if (canDrop)
                    {
                        // Holding either Shift key at drop time copies; otherwise the messages are
                        // moved.
                        bool isCopy = Keyboard.IsKeyDown(Key.LeftShift) || Keyboard.IsKeyDown(Key.RightShift);
                        this.ExecuteCopyOrMoveMailMessagesWithReporting(mailMessagesInfo, isCopy,
                            isCopy ? AsyncOperationType.Copy : AsyncOperationType.Move);
                    }
                }
            }
            catch (Exception exception)
            {
                Logger.LogError(exception);
            }
        }

        /// <summary>
        /// Tree nodes of this type never take part in copy or cut.
        /// </summary>
        public override bool CanCopy(SharpTreeNode[] nodes)
        {
            return false;
        }

        public override bool CanCut(SharpTreeNode[] nodes)
        {
            return false;
        }

        protected override AccountItemViewModel CreateViewModel(IAccount account, IFolder folder)
        {
            // The "as" casts pass null to the factory when the account or folder is of another
            // type.
            return mailFolderViewModelFactory(account as IMailAccount, folder as Folder);
        }

        protected override IFolder CreateNewFolder()
        {
            return new Folder();
        }

        protected override AccountItemNode CreateAccountItemNode(IObserver<TreeEventArgs> observer, AccountItemViewModel viewModel)
        {
            // New child nodes share this node's TreeObserver, so their events reach the same tree.
            return mailAccountNodeFactory(TreeObserver, viewModel as MailAccountItemViewModel);
        }

        private void OnValidAccountsCountChanged(object sender, EventArgs e)
        {
            // The migration service's valid account count feeds CanConnectCalendar, so bindings
            // re-read it on change.
            RaisePropertyChanged(nameof(CanConnectCalendar));
        }
    }
}
