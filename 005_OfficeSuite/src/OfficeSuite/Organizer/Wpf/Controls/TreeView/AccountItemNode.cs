/*
 * Tree rows for an account's folder hierarchy: each node wraps an AccountItemViewModel and builds
 * its children from that view model only when first expanded, inserting them in the order of a
 * shared comparer. Subclasses supply the concrete node and view model types, the unsaved folder
 * object, the delete actions and the mail drop rules. A new folder starts as an unnamed
 * placeholder row under an expanded parent, and the tree is asked through TreeObserver to open its
 * name editor. SaveEditText then either stores the folder through the parent's view model and
 * gives the row the stored view model, or removes the row and reports why. TreeObserver also
 * carries confirmation round trips and error notices, while drag and drop keeps moved folders
 * inside one account and out of their own subtrees.
 */
using OfficeSuite.DragAndDrop.Wpf;
using OfficeSuite.Mail.Common.DataTransfer;
using OfficeSuite.Organizer.Common.Enums;
using OfficeSuite.Organizer.Common.Interfaces;
using OfficeSuite.Organizer.Configuration;
using OfficeSuite.Organizer.Core.Exceptions;
using QuareFen.Core.Contracts.Interfaces;
using Prism.Commands;
using OfficeSuite.Framework;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Input;

namespace OfficeSuite.Organizer.Wpf.Controls.TreeView
{
    /// <summary>
    /// Children are inserted with the Comparer property, not with this class's own CompareTo, which
    /// subclasses implement.
    /// </summary>
    public abstract class AccountItemNode : OfficeSuite.Controls.Wpf.SharpTreeView.SharpTreeNode, IComparable<OfficeSuite.Controls.Wpf.SharpTreeView.SharpTreeNode>
    {
        /// <summary>
        /// Child factory used both by LoadChildren and for a new-folder placeholder, always handed
        /// this node's TreeObserver.
        /// </summary>
        protected abstract AccountItemNode CreateAccountItemNode(IObserver<TreeEventArgs> observer, AccountItemViewModel viewModel);
        /// <summary>
        /// Clipboard format under which dragged mail items arrive; CanPaste reads a MailItemsInfo
        /// from it.
        /// </summary>
        protected abstract string DropObjectFormat { get; }
        /// <summary>
        /// Returns an unsaved folder object; OnNewFolderCommandExecuted then sets its parent id, an
        /// empty name and the rename flag.
        /// </summary>
        protected abstract IFolder CreateNewFolder();
        protected abstract void OnDeleteCommandExecuted();
        protected abstract void OnDeletePermanentlyCommandExecuted();
        protected abstract AccountItemViewModel CreateViewModel(Organizer.Core.IAccount account, IFolder folder);
        public abstract IDropContext GetDropContext(DragEventArgs eventArgs);
        /// <summary>
        /// Gives copy, move and drop permissions for dragged mail items; CanPaste picks one of them
        /// by mouse button and Shift.
        /// </summary>
        protected abstract DropOptions GetDropOptions(object dropObject);
        public abstract int CompareTo(OfficeSuite.Controls.Wpf.SharpTreeView.SharpTreeNode other);

        private AccountItemViewModel viewModel;
        /// <summary>
        /// Sort order for InsertSorted, reused for loaded children, new placeholders and the
        /// re-insert after a folder is saved.
        /// </summary>
        public IComparer<OfficeSuite.Controls.Wpf.SharpTreeView.SharpTreeNode> Comparer { get; protected set; }

        public DelegateCommand NewFolderCommand
        {
            get; set;
        }
        public DelegateCommand RenameCommand
        {
            get; set;
        }
        public DelegateCommand DeleteCommand
        {
            get; set;
        }
        public DelegateCommand DeletePermanentlyCommand
        {
            get; set;
        }

        /// <summary>
        /// HasChildren is copied from the view model so the expander shows before any child exists,
        /// and LazyLoading defers LoadChildren until expand. Rename only sets IsEditing; the work
        /// happens in the tree's edit cycle of LoadEditText followed by SaveEditText or CancelEdit.
        /// </summary>
        public AccountItemNode(Framework.ILogger logger, IObserver<TreeEventArgs> treeObserver, AccountItemViewModel viewModel, IComparer<OfficeSuite.Controls.Wpf.SharpTreeView.SharpTreeNode> comparer)
        {
            Comparer = comparer;
            Logger = logger;
            TreeObserver = treeObserver;
            // Assigned through the property so the PropertyChanged subscription is attached from
            // the start.
            ViewModel = viewModel;
            LazyLoading = true;
            HasChildren = viewModel.HasChildren;

            NewFolderCommand = new DelegateCommand(OnNewFolderCommandExecuted, OnNewFolderCommandCanExecute);
            RenameCommand = new DelegateCommand(() => IsEditing = true, () => { return IsEditable; });
            DeleteCommand = new DelegateCommand(OnDeleteCommandExecuted, OnDeleteCommandCanExecute);
            DeletePermanentlyCommand = new DelegateCommand(OnDeletePermanentlyCommandExecuted, OnDeletePermanentlyCommandCanExecute);
        }

        /// <summary>
        /// Called by the base tree once the node needs its children, because LazyLoading is set;
        /// each child view model becomes a subclass node inserted in Comparer order, not load
        /// order.
        /// </summary>
        protected override void LoadChildren()
        {
            foreach (var childViewModel in this.ViewModel.LoadChildren())
            {
                AccountItemNode childNode = CreateAccountItemNode(this.TreeObserver, childViewModel);
                this.Children.InsertSorted(childNode, Comparer);
            }
        }


        /// <summary>
        /// When a subclass returns true, ValidateEditText accepts a name already used by a sibling.
        /// </summary>
        protected virtual bool AllowDuplicateFolderNames => false;

        /// <summary>
        /// New folders are offered only under nodes whose view model allows children.
        /// </summary>
        protected virtual bool OnNewFolderCommandCanExecute()
        {
            return this?.ViewModel.CanHaveChildren == true;
        }

        protected OfficeSuite.Framework.ILogger Logger { get; }

        protected IObserver<TreeEventArgs> TreeObserver { get; }

        public AccountItemViewModel ViewModel
        {
            get { return viewModel; }
            set
            {
                // Reference comparison: setting the same view model again raises nothing.
                if (value != viewModel)
                {
                    // A check state that changes elsewhere (a sync, the default address book) shows on the row's check box,
                    // also after a new folder's placeholder takes the stored folder's view model.
                    if (viewModel != null) viewModel.PropertyChanged -= ViewModel_PropertyChanged;
                    this.viewModel = value;
                    if (value != null) value.PropertyChanged += ViewModel_PropertyChanged;
                    // Model is raised as well because GetModel returns the view model.
                    RaisePropertyChanged(nameof(Model));
                    RaisePropertyChanged(nameof(ViewModel));
                    RaisePropertyChanged(nameof(IsChecked));
                }
            }
        }

        /// <summary>
        /// Only IsChecked is forwarded; other view model changes do not refresh the row.
        /// </summary>
        private void ViewModel_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(IsChecked)) RaisePropertyChanged(nameof(IsChecked));
        }

        protected override object GetModel()
        {
            return this.ViewModel;
        }

        private bool isCurrent;
        public bool IsCurrent
        {
            get
            {
                return isCurrent;
            }
            set
            {
                if (value != isCurrent)
                {
                    isCurrent = value;
                    RaisePropertyChanged(nameof(IsCurrent));
                }
            }
        }
        /// <summary>
        /// Synchronous round trip through the observer: the result is true only if an observer
        /// replaced Data with a boxed true during OnNext. If Data still holds the string, or any
        /// other value, the answer is false.
        /// </summary>
        protected bool AskForConfirmation(TreeEventType eventType, string data)
        {
            TreeEventArgs eventArgs = new TreeEventArgs()
            {
                EventType = eventType,
                Data = data,
            };
            this.TreeObserver.OnNext(eventArgs);
            return eventArgs.Data as bool? == true;
        }

        /// <summary>
        /// Builds a placeholder that is not in the database: empty name and CanRename so it can be
        /// edited. The parent is expanded so the row is visible when the EditNode event asks the
        /// tree to open its editor. Any exception is logged rather than thrown.
        /// </summary>
        private void OnNewFolderCommandExecuted()
        {
            try
            {
                if (this?.Children != null)
                {
                    IFolder folder = CreateNewFolder();
                    folder.ParentFolderId = this.ViewModel.Id;
                    folder.Name = string.Empty;
                    folder.FolderFlags = FolderFlags.CanRename;
                    AccountItemViewModel viewModel = this.CreateViewModel(this.ViewModel.Account, folder);
                    AccountItemNode node = CreateAccountItemNode(this.TreeObserver, viewModel);
                    this.IsExpanded = true;
                    this.Children.InsertSorted(node, this.Comparer);
                    TreeObserver.OnNext(new TreeEventArgs() { EventType = TreeEventType.EditNode, Data = node });
                }
            }
            catch (Exception ex)
            {
                this.Logger.LogError(ex);
            }
        }

        public override object Text
        {
            get
            {
                return this.ViewModel.Name;
            }
        }

        public override bool IsEditable
        {
            get
            {
                return this.ViewModel.IsEditable;
            }
        }

        /// <summary>
        /// Text LoadEditText offers for an unsaved node whose name is still empty; stays empty
        /// unless a subclass sets it.
        /// </summary>
        protected string EditText = "";
        /// <summary>
        /// False for empty text or a node without a parent. Otherwise a case-insensitive clash with
        /// another sibling makes it invalid unless AllowDuplicateFolderNames; a sibling "Inbox"
        /// rejects "inbox". The node itself is skipped, so keeping its own name passes.
        /// </summary>
        protected bool ValidateEditText(string value)
        {
            bool valid = false;
            if (this.Parent != null && !string.IsNullOrEmpty(value))
            {
                valid = !this.Parent.Children.OfType<AccountItemNode>().Any(child => child != this && child.ViewModel.Name.Equals(value, StringComparison.OrdinalIgnoreCase))
                    || this.AllowDuplicateFolderNames;
            }
            return valid;
        }
        /// <summary>
        /// Only an unsaved placeholder is removed; a stored folder keeps its row. The removal is
        /// posted to the dispatcher, so it runs after this call returns.
        /// </summary>
        public override void CancelEdit()
        {
            if (!this.ViewModel.ExistsInDatabase)
            {
                var parentAccountItemNode = this.Parent as AccountItemNode;
                if (parentAccountItemNode != null)
                {
                    _ = Application.Current.Dispatcher.InvokeAsync(() =>
                    {
                        parentAccountItemNode.Children.Remove(this);
                    });
                }
            }
        }
        /// <summary>
        /// Returns whether the name was accepted. Blank text drops an unsaved row and reports
        /// InvalidFolderName. A valid name on an unsaved row stores the folder and re-sorts the row
        /// under it. A stored folder is renamed when valid, and the duplicate notice is raised only
        /// when the text differs from its current name.
        /// </summary>
        public override bool SaveEditText(string value)
        {
            bool valid = false;
            if (string.IsNullOrWhiteSpace(value))
            {
                if (!this.ViewModel.ExistsInDatabase)
                {
                    this.Parent.Children.Remove(this);
                }
                TreeObserver.OnNext(new TreeEventArgs() { EventType = TreeEventType.InvalidFolderName });
            }
            else
            {

                valid = ValidateEditText(value);
                if (!this.ViewModel.ExistsInDatabase)
                {
                    var parentAccountItemNode = this.Parent as AccountItemNode;
                    if (valid)
                    {
                        if (parentAccountItemNode != null && parentAccountItemNode.ViewModel.CanHaveChildren)
                        {
                            try
                            {
                                // BeginCreateNode here and EndCreateNode in finally bracket the
                                // store call, so observers see the end event on success, on both
                                // handled failures and when another exception propagates.
                                TreeObserver.OnNext(new TreeEventArgs() { EventType = TreeEventType.BeginCreateNode, Data = this });
                                IFolder folder = parentAccountItemNode.ViewModel.CreateSubFolder(value);
                                // The setter re-subscribes PropertyChanged and raises Model,
                                // ViewModel and IsChecked, so the row shows the stored folder.
                                // Remove followed by InsertSorted moves the row to the slot its
                                // final name sorts into.
                                this.ViewModel = this.CreateViewModel(parentAccountItemNode.ViewModel.Account, folder);
                                parentAccountItemNode.Children.Remove(this);
                                parentAccountItemNode.Children.InsertSorted(this, this.Comparer);
                                this.IsCurrent = true;
                            }
                            catch (DuplicateNameException)
                            {
                                // The store reported a clash that the sibling check did not catch;
                                // the placeholder is removed later on the dispatcher.
                                TreeObserver.OnNext(new TreeEventArgs() { EventType = TreeEventType.DuplicateFolderName });
                                _ = Application.Current.Dispatcher.InvokeAsync(() =>
                                {
                                    parentAccountItemNode?.Children.Remove(this);
                                });
                            }
                            catch (UnsupportedServerOperationException)
                            {
                                _ = Application.Current.Dispatcher.InvokeAsync(() =>
                                {
                                    parentAccountItemNode?.Children.Remove(this);
                                });
                                TreeObserver.OnNext(new TreeEventArgs() { EventType = TreeEventType.FolderCreationUnsupportedByServer });
                            }
                            finally
                            {
                                TreeObserver.OnNext(new TreeEventArgs() { EventType = TreeEventType.EndCreateNode, Data = this });
                            }
                        }
                    }
                    else
                    {
                        // Every rejected name on an unsaved row is reported as
                        // DuplicateFolderName, and the placeholder is dropped.
                        TreeObserver.OnNext(new TreeEventArgs() { EventType = TreeEventType.DuplicateFolderName });
                        _ = Application.Current.Dispatcher.InvokeAsync(() =>
                        {
                            parentAccountItemNode?.Children.Remove(this);
                        });
                    }
                }
                else if (valid)
                {
                    this.ViewModel.Rename(value);
                }
                else if (this.ViewModel.Name != value)
                {
                    TreeObserver.OnNext(new TreeEventArgs() { EventType = TreeEventType.DuplicateFolderName });
                }
            }
            return valid;
        }
        /// <summary>
        /// Initial editor text: the current name, or EditText for an unsaved node that has no name
        /// yet, such as a fresh placeholder.
        /// </summary>
        public override string LoadEditText()
        {
            string value = this.ViewModel.Name;
            if (!this.ViewModel.ExistsInDatabase && string.IsNullOrEmpty(this.ViewModel.Name))
            {
                value = this.EditText;
            }

            return value;
        }

        /// <summary>
        /// Packs the dragged or copied nodes into a DataObject. The result is null when none of
        /// them is an AccountItemNode, or when an error occurs, which is logged.
        /// </summary>
        protected override IDataObject GetDataObject(OfficeSuite.Controls.Wpf.SharpTreeView.SharpTreeNode[] nodes)
        {
            DataObject result = null;
            try
            {
                object[] nodesForClipboard = this.GetNodesForClipboard(nodes);

                if (nodesForClipboard != null 
                    && nodesForClipboard.Length != 0)
                    result = new DataObject(nodesForClipboard);
            }
            catch(Exception ex)
            {
                Logger.LogError(ex);
            }

            return result;
        }

        /// <summary>
        /// The array's runtime type is AccountItemNode[], so DataObject stores it under that type's
        /// format, which CanPaste and GetDropEffect look up.
        /// </summary>
        protected virtual object[] GetNodesForClipboard(OfficeSuite.Controls.Wpf.SharpTreeView.SharpTreeNode[] nodes)
        {
            var accountItemNodes = nodes.OfType<AccountItemNode>().ToArray();
            return accountItemNodes;
        }

        /// <summary>
        /// True unless some AccountItemNode has IsDeletable false; other node types are ignored,
        /// and an empty array counts as deletable.
        /// </summary>
        private bool AreDeletableNodes(OfficeSuite.Controls.Wpf.SharpTreeView.SharpTreeNode[] nodes)
        {
            return !nodes.OfType<AccountItemNode>()
                .Select(node => node.ViewModel)
                .OfType<AccountItemViewModel>()
                .Any(vm => vm.IsDeletable == false);
        }

        public override bool CanDelete(OfficeSuite.Controls.Wpf.SharpTreeView.SharpTreeNode[] nodes)
        {
            return this.AreDeletableNodes(nodes);
        }

        /// <summary>
        /// Handles two payloads: tree nodes being moved, each checked with CanDrop, or mail items
        /// in DropObjectFormat, judged by the subclass's DropOptions.
        /// </summary>
        public override bool CanPaste(IDataObject data, DragDropKeyStates keyStates)
        {
            var canPaste = false;

            if (data.GetDataPresent(typeof(AccountItemNode[])))
            {
                var sourceNodes = data.GetData(typeof(AccountItemNode[])) as AccountItemNode[];
                if (sourceNodes != null)
                {
                    canPaste = this.IsValidDropTarget(sourceNodes);
                }
            }
            else if (data.GetDataPresent(this.DropObjectFormat))
            {
                var dropObjectArgs = data.GetData<MailItemsInfo>(this.DropObjectFormat);
                if (dropObjectArgs != null)
                {
                    DropOptions dropOptions = this.GetDropOptions(dropObjectArgs);
                    // Shift on either side is read from the live keyboard, not from keyStates, and
                    // selects copy over move.
                    bool isCopyKeyStateMask = Keyboard.IsKeyDown(Key.LeftShift) || Keyboard.IsKeyDown(Key.RightShift);

                    // Only the exact right-button state uses CanDrop; a right drag with any
                    // modifier falls through to the Shift test.
                    if (keyStates == DragDropKeyStates.RightMouseButton)
                        canPaste = dropOptions.CanDrop;
                    else
                        canPaste = isCopyKeyStateMask
                            ? dropOptions.CanCopy
                            : dropOptions.CanMove;
                }
            }

            return canPaste;
        }

        /// <summary>
        /// All or nothing: one node this target cannot take rejects the whole set, and an empty set
        /// passes.
        /// </summary>
        protected bool IsValidDropTarget(AccountItemNode[] data)
        {
            var canDrop = true;
            foreach (var item in data)
            {
                if (!this.CanDrop(item))
                {
                    canDrop = false;
                    break;
                }
            }
            return canDrop;
        }

        /// <summary>
        /// Node drags only ever move. None is passed as the key state, which the node branch of
        /// CanPaste ignores; other payloads get the base behavior.
        /// </summary>
        public override DragDropEffects GetDropEffect(DragEventArgs e, int index)
        {
            if (e.Data.GetDataPresent(typeof(AccountItemNode[])))
            {
                return this.CanPaste(e.Data, DragDropKeyStates.None)
                    ? DragDropEffects.Move
                    : DragDropEffects.None;
            }

            return base.GetDropEffect(e, index);
        }

        protected virtual bool OnDeleteCommandCanExecute()
        {
            return this.ViewModel.IsDeletable;
        }

        protected virtual bool OnDeletePermanentlyCommandCanExecute()
        {
            return this.ViewModel.IsDeletable;
        }

        /// <summary>
        /// Rejects drops onto the node itself, of undeletable nodes, across accounts, onto a root,
        /// and onto the current parent. Dragging folder A onto its child B fails because A is among
        /// B's ancestors.
        /// </summary>
        private bool CanDrop(AccountItemNode node)
        {
            return this.ViewModel.Id != node.ViewModel.Id
                && node.ViewModel.IsDeletable == true
                && this.ViewModel.Account == node.ViewModel.Account
                && !this.ViewModel.IsRoot
                && !IsAncestorOf(this, node.ViewModel.Id, false)
                && ((node.Parent as AccountItemNode)?.ViewModel.Id != this.ViewModel.Id);
        }

        /// <summary>
        /// The Delete key runs each node's own delete command (the tree's confirmation, then the stored folder's delete).
        /// </summary>
        public override void Delete(OfficeSuite.Controls.Wpf.SharpTreeView.SharpTreeNode[] nodes)
        {
            foreach (AccountItemNode node in nodes.OfType<AccountItemNode>())
            {
                // Nodes whose command cannot run, such as undeletable ones, are skipped without
                // notice.
                if (node.DeleteCommand.CanExecute())
                {
                    node.DeleteCommand.Execute();
                }
            }
        }

        /// <summary>
        /// Only detaches the nodes from their tree parents, keeping account root rows; stored
        /// folders are not touched here.
        /// </summary>
        public override void DeleteWithoutConfirmation(OfficeSuite.Controls.Wpf.SharpTreeView.SharpTreeNode[] nodes)
        {
            foreach (AccountItemNode node in nodes.OfType<AccountItemNode>())
            {
                if (node.ViewModel is IAccountRootNodeViewModel)
                    continue;

                node.Parent?.Children.Remove(node);
            }
        }


        /// <summary>
        /// Walks up from item's parent and returns true as soon as an AccountItemNode ancestor has
        /// folderId. Item's own id is not checked, and result is only threaded through the
        /// recursion, with the caller passing false.
        /// </summary>
        private static bool IsAncestorOf(OfficeSuite.Controls.Wpf.SharpTreeView.SharpTreeNode item, ulong folderId, bool result)
        {
            if (item?.Parent != null)
            {
                if ((item.Parent as AccountItemNode)?.ViewModel.Id == folderId)
                    return true;

                result = IsAncestorOf(item.Parent, folderId, result);
            }
            return result;
        }

        /// <summary>
        /// Empty hook for subclasses.
        /// </summary>
        public virtual void RaiseCanExecuteChanged()
        {
        }

        /// <summary>
        /// Mirrors the row's expand and collapse state into the view model.
        /// </summary>
        protected override void OnExpanding()
        {
            this.ViewModel.IsExpanded = true;
        }

        protected override void OnCollapsing()
        {
            this.ViewModel.IsExpanded = false;
        }
    }

    /// <summary>
    /// Serializable holder of an account GUID string, a folder name and id, and a deletability
    /// flag.
    /// </summary>
    [Serializable]
    public class AccountItemNodeDataObject
    {
        public string AccountGuid { get; set; }
        public string FolderName { get; set; }
        public int FolderId { get; set; }
        public bool IsDeleteable { get; set; }
    }
}
