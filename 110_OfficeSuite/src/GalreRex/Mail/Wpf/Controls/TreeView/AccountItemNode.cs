/*
 * Represents one account or mail folder in a SharpTreeView and adapts its AccountItemViewModel to
 * the tree's lazy loading, in-place editing, deletion, clipboard and drag-and-drop hooks. Child
 * nodes are built on demand through accountItemNodeFactory and kept ordered with the shared
 * Comparer. Confirmations and error notices are pushed to treeObserver as TreeEventArgs; for
 * confirmations, the subscriber writes a bool answer back into Data. A new folder is created in
 * two phases: OnNewFolderExecuted inserts an unsaved placeholder node in edit mode, and
 * SaveEditText either persists it or removes it. Copying or moving messages groups them by source
 * folder, runs each group on the thread pool, and then triggers the account's dependent commands.
 */
using GalreRex.Controls.Wpf.SharpTreeView;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using GalreRex.Framework;
using GalreRex.Mail.Common.Enums;
using GalreRex.Mail.Common.DataTransfer;
using GalreRex.Mail.Core;
using GalreRex.Mail.Storage.Entities;
using Prism.Commands;

namespace GalreRex.Mail.Wpf.Controls.TreeView
{
    public class AccountItemNode : SharpTreeNode
    {
        /// <summary>
        /// Format key under which message lists travel on the clipboard and in drag data, so paste
        /// and drop read the same shape.
        /// </summary>
        private const string MailMessageListDataObjectFormat = "MailMessageListData";

        private readonly ILogger logger;
        /// <summary>
        /// Builds the folder view model for a Folder entity; used for the empty placeholder and
        /// again for the created folder once SaveEditText persists it.
        /// </summary>
        private readonly Func<IMailAccount, Folder, MailFolderViewModel> mailFolderViewModelFactory;
        /// <summary>
        /// Builds child nodes with the same observer, so every node in the tree reports to one
        /// subscriber.
        /// </summary>
        private readonly Func<IObserver<TreeEventArgs>, AccountItemViewModel, AccountItemNode> accountItemNodeFactory;

        /// <summary>
        /// Outgoing channel for confirmations and notices; AskForConfirmation relies on the
        /// subscriber answering synchronously inside OnNext.
        /// </summary>
        private readonly IObserver<TreeEventArgs> treeObserver;

        public DelegateCommand NewFolderCommand { get; set; }
        public DelegateCommand RenameCommand { get; set; }
        public DelegateCommand MarkAllAsReadCommand { get; set; }
        public DelegateCommand EmptyTrashCommand { get; set; }
        public DelegateCommand DeleteAllMailsCommand { get; set; }
        public DelegateCommand DeleteCommand { get; set; }
        public DelegateCommand<IEnumerable<MailMessagesInfo>> MoveCommand { get; set; }
        public DelegateCommand<IEnumerable<MailMessagesInfo>> CopyCommand { get; set; }
        public DelegateCommand PasteCommand { get; set; }

        public AccountItemNode(
            ILogger logger,
            Func<IMailAccount, Folder, MailFolderViewModel> mailFolderViewModelFactory,
            Func<IObserver<TreeEventArgs>, AccountItemViewModel, AccountItemNode> accountItemNodeFactory,
            IObserver<TreeEventArgs> treeObserver,
            AccountItemViewModel viewModel)
        {
            this.logger = logger;
            this.mailFolderViewModelFactory = mailFolderViewModelFactory;
            this.accountItemNodeFactory = accountItemNodeFactory;
            this.treeObserver = treeObserver;
            ViewModel = viewModel;

            // With lazy loading, LoadChildren runs only on first expansion; HasChildren is seeded
            // from the view model so the expander shows before anything is loaded.
            LazyLoading = true;
            HasChildren = viewModel.HasChildren;
            IsExpanded = viewModel.IsExpanded;

            NewFolderCommand = new DelegateCommand(OnNewFolderExecuted, OnNewFolderCanExecute);
            // Rename only switches the node into edit mode; the actual rename or creation happens
            // later in SaveEditText.
            RenameCommand = new DelegateCommand(() => IsEditing = true, () => IsEditable);
            MarkAllAsReadCommand = new DelegateCommand(OnMarkAllAsReadExecuted, OnMarkAllAsReadCanExecute);
            EmptyTrashCommand = new DelegateCommand(OnEmptyTrashExecuted, OnEmptyTrashCanExecute);
            DeleteAllMailsCommand = new DelegateCommand(OnDeleteAllMailsExecuted, OnDeleteAllMailsCanExecute);
            DeleteCommand = new DelegateCommand(OnDeleteExecuted, OnDeleteCanExecute);
            MoveCommand = new DelegateCommand<IEnumerable<MailMessagesInfo>>(OnMoveCommandExecuted, OnMoveCommandCanExecute);
            CopyCommand = new DelegateCommand<IEnumerable<MailMessagesInfo>>(OnCopyCommandExecuted, OnCopyCommandCanExecute);
            PasteCommand = new DelegateCommand(OnPasteCommandExecuted, OnPasteCommandCanExecute);
        }

        /// <summary>
        /// Account roots have no unread count, so only folder view models with at least one unread
        /// message enable this.
        /// </summary>
        private bool OnMarkAllAsReadCanExecute()
        {
            if (!(ViewModel is MailFolderViewModel))
            {
                return false;
            }
            return (ViewModel as MailFolderViewModel).UnreadMessagesCount > 0;
        }

        private void OnMarkAllAsReadExecuted()
        {
            ViewModel.MarkAllAsRead();
        }

        /// <summary>
        /// Trash and junk are excluded here because they are handled by EmptyTrashCommand instead.
        /// </summary>
        private bool OnDeleteAllMailsCanExecute()
        { 
            return !ViewModel.IsTrash &&
                !ViewModel.IsJunk &&
                ViewModel is MailFolderViewModel &&
                (ViewModel as MailFolderViewModel).HasMessages;
        }

        private void OnDeleteAllMailsExecuted()
        {
            var node = this;
            // The user is asked before the cast, so a non-folder view model returns silently after
            // confirmation.
            if (AskForConfirmation(TreeEventType.DeleteAllMails, ViewModel.Name))
            {
                MailFolderViewModel folder = node.ViewModel as MailFolderViewModel;
                if (folder == null)
                {
                    return;
                }                
                // The deletion is started without being awaited; the command returns immediately.
                folder.DeleteAllMails().Forget(logger);
            }
        }

        private bool OnCopyCommandCanExecute(IEnumerable<MailMessagesInfo> messages)
        {
            return CanDropMailMessages(messages).CanCopy;
        }

        private void OnCopyCommandExecuted(IEnumerable<MailMessagesInfo> messages)
        {
            CopyOrMoveMailMessages(messages, true);
        }

        /// <summary>
        /// Pasting always copies (isCopy is true) and never moves the clipboard messages.
        /// </summary>
        public void PasteMessages()
        {
            IEnumerable<MailMessagesInfo> mailMessages = Clipboard.GetData(MailMessageListDataObjectFormat) as IEnumerable<MailMessagesInfo>;
            CopyOrMoveMailMessages(mailMessages, true);
        }

        private void OnPasteCommandExecuted()
        {
            PasteMessages();
        }

        public bool CanPasteMessages()
        {
            var clipboardData = Clipboard.GetData(MailMessageListDataObjectFormat);
            IEnumerable<MailMessagesInfo> mailMessages = clipboardData as IEnumerable<MailMessagesInfo>;
            // A null clipboard result makes IsValidDropTarget return (false, false), so canDrop is
            // already false in that case.
            bool canDrop = CanDropMailMessages(mailMessages).CanCopy;
            return mailMessages != null && canDrop;
        }

        private bool OnPasteCommandCanExecute()
        {
            return CanPasteMessages();
        }

        /// <summary>
        /// CanMove additionally requires that no message already sits in this folder, see
        /// CanDrop(MailMessagesInfo).
        /// </summary>
        private bool OnMoveCommandCanExecute(IEnumerable<MailMessagesInfo> movedMessages)
        {
            return CanDropMailMessages(movedMessages).CanMove;
        }

        private void OnMoveCommandExecuted(IEnumerable<MailMessagesInfo> movedMessages)
        {
            CopyOrMoveMailMessages(movedMessages, false);
        }

        /// <summary>
        /// The can-execute check guarantees a MailFolderViewModel here; child nodes are cleared
        /// immediately, before the background deletion of the subfolders finishes.
        /// </summary>
        private void OnEmptyTrashExecuted()
        {
            var node = this;
            if (AskForConfirmation(TreeEventType.EmptyTrashFolderConfirmation, ViewModel.Name))
            {
                var folder = node.ViewModel as MailFolderViewModel;
                node.Children.Clear();
                folder.DeleteAllSubfoldersAndTheirContent().Forget(logger);
            }
        }
        
        /// <summary>
        /// Enabled only on trash or junk folders that still hold messages or subfolders.
        /// </summary>
        private bool OnEmptyTrashCanExecute()
        {
            if (ViewModel.IsTrash || ViewModel.IsJunk)
            {
                if (ViewModel is MailFolderViewModel)
                {
                    return (ViewModel as MailFolderViewModel).HasMessages || HasChildren;
                }
            }
            return false;
        }

        /// <summary>
        /// Inside trash (the trash folder or any descendant) deletion is permanent; elsewhere the
        /// folder is moved to trash. In both cases the node is removed from the tree before the
        /// async call runs.
        /// </summary>
        private void OnDeleteExecuted()
        {
            var folder = ViewModel as MailFolderViewModel;
            if (folder != null)
            {
                if (IsUnderTrash)
                {
                    if (AskForConfirmation(TreeEventType.EmptyTrashFolderConfirmation, ViewModel.Name))
                    {
                        Parent.Children.Remove(this);
                        folder.Delete().Forget(logger);
                    }
                }
                else if (AskForConfirmation(TreeEventType.MoveMailFolderToTrash, ViewModel.Name))
                {
                    Parent.Children.Remove(this);                    
                    folder.MoveToTrash().Forget(logger);                    
                }
            }
        }

        /// <summary>
        /// Synchronous handshake: Data starts as the folder name, and the subscriber must replace
        /// it with a bool. If Data is left as the string or set to anything that is not a bool, the
        /// result is false. For example, Data set to true gives true, and Data left as "Inbox"
        /// gives false.
        /// </summary>
        private bool AskForConfirmation(TreeEventType eventType, string data)
        {
            var confirmationBoxArgs = new TreeEventArgs { EventType = eventType, Data = data };
            treeObserver.OnNext(confirmationBoxArgs);
            return confirmationBoxArgs.Data as bool? ?? false;
        }

        private bool OnDeleteCanExecute()
        {
            // The trash folder itself can never be deleted, even when it is flagged deletable.
            return !ViewModel.IsTrash && ViewModel.IsDeletable;
        }

        /// <summary>
        /// Creates an unsaved placeholder child (Id 0, empty name) and puts it straight into edit
        /// mode; SaveEditText or CancelEdit later decides whether it becomes a real folder.
        /// </summary>
        private void OnNewFolderExecuted()
        {
            try
            {
                var node = this;
                if (node?.Children != null)
                {
                    Folder folder = new Folder
                    {
                        Id = 0,
                        ParentFolderId = node.ViewModel.Id,
                        Name = string.Empty,
                        FolderFlags = FolderFlags.IsFolder
                    };
                    var folderViewModel = mailFolderViewModelFactory(node.ViewModel.MailAccount, folder);
                    var newNode = accountItemNodeFactory(treeObserver, folderViewModel);
                    // The parent is expanded first so the inserted child is visible for editing.
                    node.IsExpanded = true;
                    node.Children.InsertSorted(newNode, Comparer);

                    // Edit mode is queued at Background priority instead of being set inline, so
                    // it runs after the dispatcher has processed the pending insertion.
                    Application.Current.Dispatcher.InvokeAsync(() => newNode.IsEditing = true, DispatcherPriority.Background);
                }
            }
            catch (Exception e)
            {
                logger.LogException(e);
            }
        }
        /// <summary>
        /// Only view models that allow children can host a new folder.
        /// </summary>
        private bool OnNewFolderCanExecute()
        {
            var node = this;
            return node != null && node.ViewModel.CanHaveChildren;
        }

        /// <summary>
        /// Single comparer instance shared by every InsertSorted call on every node.
        /// </summary>
        public static AccountItemNodeComparer Comparer { get; } = new AccountItemNodeComparer();

        private AccountItemViewModel viewModel;
        public AccountItemViewModel ViewModel
        {
            get => viewModel;
            set
            {
                if (value != viewModel)
                {
                    viewModel = value;
                    // GetModel returns the view model, so both the tree's "Model" and "ViewModel"
                    // bindings are notified.
                    RaisePropertyChanged("Model");
                    RaisePropertyChanged("ViewModel");
                }
            }
        }

        protected override object GetModel() => ViewModel;

        private bool isCurrent;
        /// <summary>
        /// Set to true after a new folder has been created, so the freshly saved node is marked as
        /// current.
        /// </summary>
        public bool IsCurrent
        {
            get => isCurrent;
            set
            {
                if (value != isCurrent)
                {
                    isCurrent = value;
                    RaisePropertyChanged(nameof(IsCurrent));
                }
            }
        }

        public override object Text => ViewModel.Name;

        /// <summary>
        /// Invoked through lazy loading; each child view model becomes a node that is inserted at
        /// its sorted position.
        /// </summary>
        protected override void LoadChildren()
        {
            foreach (var folder in ViewModel.LoadChildren())
            {
                var node = accountItemNodeFactory(treeObserver, folder);
                Children.InsertSorted(node, Comparer);
            }
        }

        public override bool IsEditable => ViewModel.IsEditable;

        /// <summary>
        /// Accepts a name only when the node has a parent, the name is non-empty, and no other
        /// sibling has the same name ignoring case. For example, with a sibling "Work", the value
        /// "work" fails; renaming "Work" to "WORK" passes because the node itself is excluded.
        /// </summary>
        protected bool ValidateEditText(string value)
        {
            bool result = false;
            if ((Parent != null) && !string.IsNullOrEmpty(value))
            {
                result = !Parent.Children.OfType<AccountItemNode>().Any(child => !ReferenceEquals(child, this) && child.ViewModel.Name.Equals(value, StringComparison.OrdinalIgnoreCase));
            }
            return result;
        }

        /// <summary>
        /// Returns true when no child of this node's Parent, including this node, has the given
        /// node's name (ignoring case).
        /// </summary>
        private bool IsAcceptableChild(AccountItemNode node)
        {
            return !Parent.Children.OfType<AccountItemNode>().Any(child => child.ViewModel.Name.Equals(node.ViewModel.Name, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// Cancelling edit on an unsaved placeholder discards it; the removal is queued on the
        /// dispatcher rather than done during the cancel. Existing folders simply keep their name.
        /// </summary>
        public override void CancelEdit()
        {
            if (!ViewModel.ExistsInDatabase)
            {
                var parentAccountItemNode = Parent as AccountItemNode;
                if (parentAccountItemNode != null)
                {
                    Application.Current.Dispatcher.InvokeAsync(() => parentAccountItemNode.Children.Remove(this));
                }
            }
        }        

        /// <summary>
        /// Returns the ValidateEditText result. A blank name drops an unsaved placeholder and
        /// reports InvalidFolderName. An unsaved node with a valid name is created under its
        /// parent, while a duplicate name reports DuplicateFolderName and removes the placeholder.
        /// An existing folder is renamed when the name is valid.
        /// </summary>
        public override bool SaveEditText(string value)
        {
            bool result = false;
            if (string.IsNullOrWhiteSpace(value))
            {
                if (!ViewModel.ExistsInDatabase)
                {
                    Parent.Children.Remove(this);
                }
                treeObserver.OnNext(new TreeEventArgs { EventType = TreeEventType.InvalidFolderName });
            }
            else
            {
                result = ValidateEditText(value);
                if (!ViewModel.ExistsInDatabase)
                {
                    var parentAccountItemNode = Parent as AccountItemNode;
                    if (result)
                    {
                        if ((parentAccountItemNode != null) && parentAccountItemNode.ViewModel.CanHaveChildren)
                        {
                            try
                            {
                                var folder = parentAccountItemNode.ViewModel.CreateSubFolder(value);
                                // The placeholder view model (Id 0) is replaced by one for the
                                // persisted folder, which also raises the Model and ViewModel
                                // notifications.
                                ViewModel = mailFolderViewModelFactory(parentAccountItemNode.ViewModel.MailAccount, folder);
                                // The node is removed and reinserted because its sort position was
                                // computed while its name was still empty.
                                parentAccountItemNode.Children.Remove(this);                                
                                parentAccountItemNode.Children.InsertSorted(this, Comparer);
                                IsCurrent = true;
                            }
                            catch (DuplicateNameException)
                            {
                                treeObserver.OnNext(new TreeEventArgs { EventType = TreeEventType.DuplicateFolderName });
                                Application.Current.Dispatcher.InvokeAsync(() => parentAccountItemNode?.Children.Remove(this));                                
                            }
                        }
                    }
                    else
                    {
                        treeObserver.OnNext(new TreeEventArgs { EventType = TreeEventType.DuplicateFolderName });
                        Application.Current.Dispatcher.InvokeAsync(() => parentAccountItemNode?.Children.Remove(this));                        
                    }
                }
                else
                {
                    if (result)
                    {
                        ViewModel.Rename(value);
                    }
                    else if (ViewModel.Name != value)
                    {
                        treeObserver.OnNext(new TreeEventArgs { EventType = TreeEventType.DuplicateFolderName });
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// An unsaved placeholder with an empty name offers "New Folder" as its initial edit text.
        /// </summary>
        public override string LoadEditText()
        {
            string result = ViewModel.Name;
            if (!ViewModel.ExistsInDatabase && string.IsNullOrEmpty(ViewModel.Name))
            {
                result = "New Folder";
            }
            return result;
        }

        /// <summary>
        /// Special folders come first in a fixed order, all others are sorted by name.
        /// </summary>
        public int CompareTo(SharpTreeNode other)
        {
            if (other is AccountItemNode node)
            {
                // Special-folder rank decides first, so Inbox (0) sorts before Archive (5)
                // regardless of their names.
                if (GetSpecialFolderIndexOf(ViewModel) > GetSpecialFolderIndexOf(node.ViewModel))
                {
                    return 1;
                }
                else if (GetSpecialFolderIndexOf(ViewModel) < GetSpecialFolderIndexOf(node.ViewModel))
                {
                    return -1;
                }
                // Folders of equal rank, such as two regular folders at rank 6, fall back to
                // string CompareTo on their names, so "Alpha" sorts before "Beta".
                return ViewModel.Name.CompareTo(node.ViewModel.Name);
            }
            // Any other kind of node is ranked after this one.
            return 1;
        }

        /// <summary>
        /// Order: Inbox, Sent, Trash, Drafts, Junk, Archive, then anything else.
        /// </summary>
        private int GetSpecialFolderIndexOf(AccountItemViewModel accountItem)
        {
            // The checks run in order, so a view model with several flags gets the first match;
            // for example, one flagged both IsInbox and IsArchive ranks 0.
            if (accountItem is AccountItemViewModel model)
            {
                if (model.IsInbox)
                {
                    return 0;
                }
                if (model.IsSent)
                {
                    return 1;
                }
                if (model.IsTrash)
                {
                    return 2;
                }
                if (model.IsDrafts)
                {
                    return 3;
                }
                if (model.IsJunk)
                {
                    return 4;
                }
                if (model.IsArchive)
                {
                    return 5;
                }
                return 6;
            }
            else if (accountItem is AccountRootViewModel)
            {
                return 0;
            }
            return 6;
        }

        /// <summary>
        /// Only folders show an icon; account roots do not.
        /// </summary>
        public override bool ShowIcon => ViewModel is MailFolderViewModel;

        /// <summary>
        /// A folder drag packs the AccountItemNode array itself, which CanPaste and Drop read back
        /// by type. The result is null when no AccountItemNode is selected or when building the
        /// data object throws.
        /// </summary>
        protected override IDataObject GetDataObject(SharpTreeNode[] nodes)
        {
            DataObject dataObject = null;
            try
            {
                var items = nodes.OfType<AccountItemNode>().ToArray();
                if (items.Length > 0)
                {
                    dataObject = new DataObject(items);
                }
            }
            catch (Exception e)
            {
                logger.LogException(e);
            }
            return dataObject;           
        }

        private bool AreDeletableNodes(SharpTreeNode[] nodes)
        {
            // Returns false as soon as any selected view model is not deletable; an empty
            // selection yields true.
            return !nodes.OfType<AccountItemNode>().Select(node => node.ViewModel).OfType<AccountItemViewModel>().Any(vm => !vm.IsDeletable);
        }

        public override bool CanDelete(SharpTreeNode[] nodes)
        {
            return AreDeletableNodes(nodes);
        }

        /// <summary>
        /// Walks up the parents recursively. A folder under Trash/Old/2020 is under trash because
        /// an ancestor is the trash folder, while the trash folder itself counts as well.
        /// </summary>
        public bool IsUnderTrash
        {
            get
            {
                if (ViewModel.IsTrash)
                {
                    return true;
                }
                else if (Parent is AccountItemNode itemNode)
                {
                    return itemNode.IsUnderTrash;
                }
                return false;
            }
        }
        /// <summary>
        /// Applies the same trash rule as OnDeleteExecuted but asks no confirmation and leaves the
        /// nodes in the tree; non-deletable folders are skipped silently.
        /// </summary>
        public override void Delete(SharpTreeNode[] nodes)
        {
            foreach (AccountItemNode node in nodes.OfType<AccountItemNode>())
            {
                if (node.IsUnderTrash)
                {             
                     if (node.ViewModel is MailFolderViewModel folder && folder.IsDeletable)
                     {
                        folder.Delete().Forget(logger);
                     }             
                }
                else
                {
                    if (node.ViewModel is MailFolderViewModel folder && folder.IsDeletable)
                    {
                        folder.MoveToTrash().Forget(logger);
                    }            
                }
            }
        }

        public override bool CanPaste(IDataObject data, DragDropKeyStates keyStates)
        {            
            var canDrop = false;
            // Folder drags are valid only if every dragged node passes CanDrop(AccountItemNode).
            if (data.GetDataPresent(typeof(AccountItemNode[])))
            {
                var items = data.GetData(typeof(AccountItemNode[])) as AccountItemNode[];
                if (items != null)
                {
                    canDrop = IsValidDropTarget(items);
                }
            }
            else if (data.GetDataPresent(MailMessageListDataObjectFormat) && data.GetData(MailMessageListDataObjectFormat) is IEnumerable<MailMessagesInfo> info) 
            {
                var options = IsValidDropTarget(info);
                // Shift is read from the live keyboard state, not from keyStates.
                var shiftPressed = Keyboard.IsKeyDown(Key.LeftShift) || Keyboard.IsKeyDown(Key.RightShift);

                // A right-button drag uses the combined CanDrop option; otherwise Shift means copy
                // and no modifier means move.
                if (keyStates == DragDropKeyStates.RightMouseButton)
                {
                    canDrop = options.CanDrop;
                }
                else
                {
                    canDrop = shiftPressed ? options.CanCopy : options.CanMove;
                }                
            }
            return canDrop;
        }

        /// <summary>
        /// An empty array contains no invalid item, so it is accepted.
        /// </summary>
        private bool IsValidDropTarget(AccountItemNode[] data)
        {            
            var notValid = data.Any(item => !CanDrop(item));
            return !notValid;
        }

        /// <summary>
        /// Aggregates per-message options: copy is possible only if every message can be copied,
        /// and move only if every message can be moved. The loop stops once both are false. For
        /// example, two messages where one already lives in this folder give copy true and move
        /// false. A non-null empty list gives (true, true).
        /// </summary>
        private DropOptions IsValidDropTarget(IEnumerable<MailMessagesInfo> data)
        {
            var allCanCopy= true;
            var allCanMove = true;

            if (data == null)
            {
                return new DropOptions(false, false);
            }            
            foreach (var item in data.OfType<MailMessagesInfo>())
            {
                var dropOptions = CanDrop(item);
                if (!dropOptions.CanCopy)
                { 
                    allCanCopy = false;                   
                }
                if (!dropOptions.CanMove)
                {
                    allCanMove = false;
                }
                if (!allCanCopy && !allCanMove)
                {
                    break;
                }
            }

            var dropResult = new DropOptions(allCanCopy, allCanMove);
            return dropResult;
        }

        public override DragDropEffects GetDropEffect(DragEventArgs e, int index)
        {
            // For folder drags, CanPaste is called with no key state, so the right-button branch
            // never applies and the shown effect is always Move or None.
            if (e.Data.GetDataPresent(typeof(AccountItemNode[])))
            {
                if (CanPaste(e.Data, DragDropKeyStates.None))
                {
                    return DragDropEffects.Move;
                }
                return DragDropEffects.None;
            }
            else
            {
                return base.GetDropEffect(e, index);
            }
        }

        /// <summary>
        /// A message can land here only if all of these hold: it belongs to the same account id;
        /// the target is not an account root; the target is not local unless the account is POP3;
        /// neither side is a root folder; and the target is a non-placeholder MailFolderViewModel.
        /// Because of the == false comparison, a non-folder view model fails the last check. A move
        /// also requires a different source folder, so dropping a message from folder 7 onto folder
        /// 7 allows copy but not move.
        /// </summary>
        private DropOptions CanDrop(MailMessagesInfo message)
        {
            bool canDrop = (message != null) &&
                (message.AccountId == ViewModel.MailAccount.Account.Id) &&
                !(ViewModel is AccountRootViewModel) &&
                !(ViewModel.IsLocal && !(ViewModel.MailAccount is IPop3Account)) &&
                !message.FolderFlags.HasFlag(FolderFlags.IsRootFolder) &&
                !ViewModel.FolderFlags.HasFlag(FolderFlags.IsRootFolder) &&
                ((ViewModel as MailFolderViewModel)?.IsPlaceholder == false);

            bool isMovePossibe = canDrop && message.FolderId != ViewModel.Id;
            return new DropOptions(canDrop, isMovePossibe);
        }

        /// <summary>
        /// A folder can move here only if the target is a different folder in the same account
        /// instance, the dragged folder is deletable, and the target is not exactly an
        /// AccountRootViewModel. The target must also not lie inside the dragged folder and must
        /// not already be the dragged folder's parent, which would make the move a no-op.
        /// </summary>
        private bool CanDrop(AccountItemNode node)
        {
            return (ViewModel.Id != node.ViewModel.Id)
                && node.ViewModel.IsDeletable
                && (ViewModel.MailAccount == node.ViewModel.MailAccount)
                && ViewModel.GetType() != typeof(AccountRootViewModel)
                && !IsAncestorOf(this, node.ViewModel.Id, false)
                && (node.Parent as AccountItemNode)?.ViewModel.Id != ViewModel.Id;
        }

        /// <summary>
        /// Returns null when the drag carries no message list.
        /// </summary>
        public IEnumerable<MailMessagesInfo> GetMailMessageDropData(DragEventArgs e)
        {
            return e.Data.GetData(MailMessageListDataObjectFormat) as IEnumerable<MailMessagesInfo>;
        }

        public DropOptions CanDropMailMessages(IEnumerable<MailMessagesInfo> mailMessages)
        {
            return IsValidDropTarget(mailMessages);
        }

        /// <summary>
        /// Each source folder becomes one background task. Copies receive a cancellation token,
        /// while moves do not. Only copies announce themselves to the UI, through
        /// CopyOperationStarted with the combined task, token source and item count.
        /// </summary>
        public void CopyOrMoveMailMessages(IEnumerable<MailMessagesInfo> mailMessages, bool isCopy)
        {
            var mailFolderViewModel = ViewModel as MailFolderViewModel;
            if (mailFolderViewModel == null)
            {
                // only copying or moving messages to folders is supported
                return;
            }

            // Holds the largest single group, not the total. For example, 3 messages from folder A
            // and 5 from folder B give 5.
            int maxNumberOfItems = 0;
            var cancellationTokenSource = new CancellationTokenSource();
            var moveTasks = new List<Task>();

            void UpdateMaxItems(int num)
            {
                if (num > maxNumberOfItems)
                {
                    maxNumberOfItems = num;
                }
            }

            var mailAccountViewModel = ViewModel.MailAccount;
            var mm = mailAccountViewModel.MailMessages;
            var groups = mailMessages.GroupBy(m => m.FolderId);
            foreach (var folderGroup in groups)
            {
                // if we got IEnumerable as parameter we can't use indexOf method to give us a precise order of messageIds
                // to avoid potential bug, we internally create a deep copy of the messageIds
                var messageIds = folderGroup.Select(f => f.MessageId).ToArray();
                UpdateMaxItems(messageIds.Length);
                if (isCopy)
                {
                    moveTasks.Add(Task.Run(() => mailFolderViewModel.CopyMessagesInThisFolder(folderGroup.Key, messageIds, cancellationTokenSource.Token)));
                }
                else
                {
                    moveTasks.Add(Task.Run(() => mailFolderViewModel.MoveMessagesInThisFolder(folderGroup.Key, messageIds)));
                }
            }
            

            // With no messages, WhenAll completes at once and the continuation still starts the
            // dependent commands.
            var moveAllTask = Task.WhenAll(moveTasks);         
            // The continuation runs on the thread pool, whether the tasks succeeded or failed;
            // faults are logged and the dependent commands are started in both cases.
            moveAllTask.ContinueWith(
                t =>
            {
                if (t.Status == TaskStatus.Faulted)
                {
                    logger.LogException(t.Exception);
                }

                // initiate sync to make sure that emails will be actually moved to server
                ViewModel.MailAccount.Commands.ExecuteDependentCommandsAsync(default, false).Forget(logger);
            },
                TaskScheduler.Default);

            if (isCopy)
            {
                var eventArgs = new TreeEventArgs
                {
                    EventType = TreeEventType.CopyOperationStarted,
                    Data = new LongOperationContext {  Task = moveAllTask, CancellationTokenSource = cancellationTokenSource, NumberOfItems = maxNumberOfItems }
                };
                treeObserver.OnNext(eventArgs);
            }
        }

        public override void Drop(DragEventArgs e, int index)
        {
            IDataObject data = e.Data;
            var keyState = e.KeyStates;
            try
            {
                var items = data.GetData(typeof(AccountItemNode[])) as AccountItemNode[];
                if (items != null)
                {
                    // Only dragged folders from the same account (matched by Guid) are processed;
                    // folders from other accounts are ignored.
                    string accountGuid = ViewModel.MailAccount.Account.Guid;
                    var accNodes = items.Where(nd => nd.ViewModel.MailAccount.Account.Guid == accountGuid);
                    // Lookups over the current children: ids detect folders already inside this
                    // target, and names detect conflicts through an exact, case-sensitive match.
                    var childNamesLookup = Children.OfType<AccountItemNode>().ToLookup(item => item.ViewModel.Name);
                    var childIdsLookup = Children.OfType<AccountItemNode>().ToLookup(item => item.ViewModel.Id);
                    foreach (var accNode in accNodes)
                    {
                        if (!(accNode.ViewModel is MailFolderViewModel folder))
                        {
                            continue;
                        }

                        // drop target can't move folder into itself or it's child folder
                        // can't use CanDrop here or these checks bcs they would silently deny move with no
                        // error/info ie. diag tests would fail
                        if (!childIdsLookup.Contains(folder.Id))
                        {
                            // A same-named child blocks the move and is reported to the observer
                            // instead of being silently refused.
                            if (childNamesLookup.Contains(folder.Name))
                            {                                
                                treeObserver.OnNext(new TreeEventArgs {  EventType = TreeEventType.MoveToFolderWithChildWithSameName });
                                e.Effects = DragDropEffects.None;
                            }
                            else
                            {
                                folder.MoveTo(ViewModel.Id).Forget(logger);
                            }
                        }
                        else
                        {
                            // The folder is already a direct child, so nothing moves and the drop
                            // effect is cleared.
                            e.Effects = DragDropEffects.None;
                        }
                    }
                }
                else 
                {
                    var mailMessageGroups = GetMailMessageDropData(e);
                    if (mailMessageGroups != null)                    
                    {
                        // filter valid messages (same account)
                        var isValidDrop = IsValidDropTarget(mailMessageGroups);
                        if (isValidDrop.CanDrop)
                        {
                            // Shift at drop time selects copy; without Shift the messages are
                            // moved.
                            var shiftPressed = Keyboard.IsKeyDown(Key.LeftShift) || Keyboard.IsKeyDown(Key.RightShift);
                            CopyOrMoveMailMessages(mailMessageGroups, shiftPressed);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                logger.LogException(ex);
            }
        }

        /// <summary>
        /// Only detaches the nodes from the tree; no view model or storage call is made.
        /// </summary>
        public override void DeleteWithoutConfirmation(SharpTreeNode[] nodes)
        {
            foreach (AccountItemNode node in nodes.OfType<AccountItemNode>())
            {
                node.Parent.Children.Remove(node);
            }
        }

        /// <summary>
        /// Folder nodes cannot be copied or cut through the tree's clipboard hooks; messages use
        /// CopyCommand and PasteCommand instead.
        /// </summary>
        public override bool CanCopy(SharpTreeNode[] nodes) => false;

        public override bool CanCut(SharpTreeNode[] nodes) => false;

        /// <summary>
        /// tests if item is somewhere in the hierarchy of folderId
        /// </summary>
        /// <param name="item">folder node being dragged</param>
        /// <param name="folderId">id of drop target</param>
        /// <param name="result">previous recursion step eval</param>
        /// <returns>returns true if folder is somewhere in the hierarchy</returns>
        private static bool IsAncestorOf(SharpTreeNode item, int folderId, bool result)
        {
            // The start node itself is not tested, only its ancestors. For example, for a target
            // Inbox/Work/2024 and a dragged Work with id 5, the parent of 2024 has id 5, so the
            // result is true.
            if (item?.Parent != null)
            {
                if ((item.Parent as AccountItemNode)?.ViewModel.Id == folderId)
                {
                    return true;
                }
                result = IsAncestorOf(item.Parent, folderId, result);
            }
            return result;
        }

        /// <summary>
        /// The expansion state is stored back into the view model, where the constructor reads it
        /// when a node is rebuilt.
        /// </summary>
        protected override void OnExpanding() => ViewModel.IsExpanded = true;

        protected override void OnCollapsing() => ViewModel.IsExpanded = false;

        /// <summary>
        /// Re-queries only the four commands whose answers depend on unread counts, folder contents
        /// or the clipboard; the other commands are not refreshed here.
        /// </summary>
        public void RaiseCanExecuteChanged()
        {
            MarkAllAsReadCommand.RaiseCanExecuteChanged();
            DeleteAllMailsCommand.RaiseCanExecuteChanged();
            EmptyTrashCommand.RaiseCanExecuteChanged();
            PasteCommand.RaiseCanExecuteChanged();
        }
    }
}
