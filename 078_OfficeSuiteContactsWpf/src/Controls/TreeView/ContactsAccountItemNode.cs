/*
 * Represents a contacts account root or one of its folders as a node in a SharpTreeView tree. The
 * node wraps a ContactsAccountItemViewModel and creates its child nodes through an injected node
 * factory, inserting each one in order with the shared comparer. Copying turns folder nodes into
 * ContactsViewModelData records on the injected clipboard. Pasting checks the first record with
 * CanDrop and, instead of copying anything here, publishes a PasteContactsFolder event on the tree
 * observer with this node as the target. PasteNode is the step that duplicates a folder, its
 * contacts and its subfolders, recursing through the source's child nodes. Folder editing, folder
 * creation and pasting all require the account's CanManipulateFolders.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using OfficeSuite.Contacts.Core;
using OfficeSuite.Contacts.Storage.Entities;
using OfficeSuite.Controls.Wpf.SharpTreeView;
using OfficeSuite.Framework;
using OfficeSuite.Framework.Wpf;
using OfficeSuite.Organizer.Configuration;
using OfficeSuite.Organizer.Core;
using OfficeSuite.Organizer.Core.Messages;
using OfficeSuite.Organizer.Data;
using OfficeSuite.Organizer.Wpf.Controls.TreeView;
using Prism.Commands;

namespace OfficeSuite.Contacts.Wpf.Controls.TreeView
{
    public class ContactsAccountItemNode : AccountItemNode
    {
        /// <summary>
        /// Builds the folder view model for a given account and storage folder; CreateViewModel
        /// passes this node's IsTreeObserverEnabled as the flag.
        /// </summary>
        private readonly Func<IContactsAccount, Folder, bool, ContactsFolderViewModel> contactsFolderViewModelFactory;
        /// <summary>
        /// Creates every child node, whether lazily loaded, pasted or requested by the base class,
        /// so children are of this same type; the casts in OnDeleteCommandExecuted,
        /// GetNodesForClipboard and PasteNode rely on that.
        /// </summary>
        private readonly Func<IObserver<TreeEventArgs>, ContactsAccountItemViewModel, ContactsAccountItemNode>
            contactsAccountNodeFactory;
        private readonly IGlobalSettings globalSettings;
        private readonly IClipboard clipboard;

        public ContactsAccountItemNode(ILogger logger, IClipboard clipboard,
                                       IObserver<TreeEventArgs> treeObserver,
                                       ContactsAccountItemViewModel viewModel,
                                       IComparer<SharpTreeNode> comparer,
                                       IGlobalSettings globalSettings,
                                       Func<IContactsAccount, Folder, bool, ContactsFolderViewModel> contactsFolderViewModelFactory,
                                       Func<IObserver<TreeEventArgs>, ContactsAccountItemViewModel, ContactsAccountItemNode> contactsAccountNodeFactory) :
            base(logger, treeObserver, viewModel, comparer)
        {
            this.contactsFolderViewModelFactory = contactsFolderViewModelFactory;
            this.contactsAccountNodeFactory = contactsAccountNodeFactory;
            this.globalSettings = globalSettings;
            this.clipboard = clipboard;

            IsExpanded = viewModel.IsExpanded;
            if (!IsExpanded)
                EnsureLazyChildren();

            MoveCommand = new DelegateCommand(OnMoveCommandExecuted, OnMoveCommandCanExecute);
            CopyCommand = new DelegateCommand(OnCopyCommandExecuted, OnCopyCommandCanExecute);
            PasteContactsCommand = new DelegateCommand(OnPasteContactsExecuted, OnPasteContactsCanExecute);
            CollapseCommand = new DelegateCommand(OnCollapseExecuted, OnCollapseCanExecute);
            CutCommand = new DelegateCommand(OnCutCommandExecuted, OnCutCommandCanExecute);
            EditText = "New Folder";
        }

        #region Commands

        public DelegateCommand MoveCommand { get; set; }
        public DelegateCommand CopyCommand { get; set; }
        public DelegateCommand PasteContactsCommand { get; set; }
        public DelegateCommand CollapseCommand { get; set; }

        public DelegateCommand CutCommand { get; set; }

        #endregion
        /// <summary>
        /// Every node of this type, the account root included, shows a check box.
        /// </summary>
        public override bool IsCheckable => true;

        /// <summary>
        /// The folder's check state is its view model's, which tells the tree (and so the contacts list) of a change.
        /// </summary>
        public override bool? IsChecked
        {
            get => ViewModel.IsChecked;
            set => ViewModel.IsChecked = value;
        }

        /// <summary>
        /// Typed view of the base view model; the as-cast yields null if the base holds any other
        /// view model type.
        /// </summary>
        public ContactsAccountItemViewModel ViewModel => base.ViewModel as ContactsAccountItemViewModel;

        protected override string DropObjectFormat => "ContactsObjectData";

        private void OnCutCommandExecuted()
        {
        }

        /// <summary>
        /// Collapse is offered only on an expanded node with at least one child node.
        /// </summary>
        private bool OnCollapseCanExecute()
        {
            if (!IsExpanded)
                return false;

            return Children.Any();
        }

        private void OnCollapseExecuted()
        {
            CollapseRecursive(this);
        }

        /// <summary>
        /// Collapse the node and all subnodes
        /// </summary>
        /// <param name="node">the node to collapse</param>
        private void CollapseRecursive(SharpTreeNode node)
        {
            node.IsExpanded = false;
            // Recursion visits every child whether or not it is expanded, so a grandchild left
            // open inside a collapsed child is closed too.
            if (node.Children.Count > 0)
                foreach (var childNode in node.Children)
                    CollapseRecursive(childNode);
        }


        private bool OnCutCommandCanExecute()
        {
            return false;
        }

        private void OnCopyCommandExecuted()
        {
            Copy(new SharpTreeNode[] { this });
        }

        private bool OnCopyCommandCanExecute()
        {
            // Copy is offered only for nodes whose view model is a ContactsFolderViewModel.
            return CanCopySingle();
        }

        private bool OnMoveCommandCanExecute()
        {
            return false;
        }

        private void OnMoveCommandExecuted()
        {
        }

        private void OnPasteContactsExecuted()
        {
            // The clipboard is read at execution time, and an empty clipboard does nothing;
            // PasteContacts checks the can-execute rule again.
            var dataObject = clipboard.GetDataObject();
            if (dataObject is null)
                return;
            PasteContacts(dataObject);
        }

        private bool OnPasteContactsCanExecute()
        {
            // Evaluated on each can-execute query against the current clipboard: pasting needs
            // folder rights on the account and a first record that CanDrop accepts.
            var dataObject = clipboard.GetDataObject();
            if (dataObject is null)
                return false;

            return ViewModel.ContactsAccount.CanManipulateFolders && CanPasteContacts(dataObject, DragDropKeyStates.None);
        }

        /// <summary>
        /// Accepts a record only if it describes a folder or an account root view model, and then
        /// only when this node can have children; a null record or any other view model type is
        /// refused.
        /// </summary>
        private bool CanDrop(ContactsViewModelData viewModelData)
        {
            if (viewModelData == null)
                return false;

            if (viewModelData.ViewModelType == typeof(ContactsFolderViewModel) ||
                viewModelData.ViewModelType == typeof(ContactsAccountRootViewModel))
                return ViewModel.CanHaveChildren;

            return false;
        }

        protected override bool AllowDuplicateFolderNames => true;

        /// <summary>
        /// A missing contacts account counts as having no folder rights, so the node is then not
        /// editable.
        /// </summary>
        public override bool IsEditable => base.IsEditable && (ViewModel.ContactsAccount?.CanManipulateFolders ?? false);

        /// <summary>
        /// Each child view model is wrapped by the node factory and inserted with Comparer, so the
        /// collection stays ordered as it fills; the as-cast hands the factory null for any other
        /// view model type.
        /// </summary>
        protected override void LoadChildren()
        {
            foreach (var viewModel in ViewModel.LoadChildren())
            {
                var node = contactsAccountNodeFactory(TreeObserver, viewModel as ContactsAccountItemViewModel);
                Children.InsertSorted(node, Comparer);
            }
        }

        /// <summary>
        /// Bridges the base class's general account and folder types to the contacts ones; either
        /// as-cast yields null for other types, and the new view model inherits this node's
        /// IsTreeObserverEnabled.
        /// </summary>
        protected override AccountItemViewModel CreateViewModel(IAccount account, Organizer.Common.Interfaces.IFolder folder)
        {
            var contactsFolder = folder as Folder;
            return contactsFolderViewModelFactory(account as IContactsAccount, contactsFolder, ViewModel.IsTreeObserverEnabled);
        }

        /// <summary>
        /// Cast requires every node to be a ContactsAccountItemNode, and the first node alone
        /// decides the format: if it is an account root, all nodes go through the base class's
        /// clipboard form.
        /// </summary>
        protected override object[] GetNodesForClipboard(SharpTreeNode[] nodes)
        {
            var items = nodes.Cast<ContactsAccountItemNode>().ToList();
            if (items[0].ViewModel is IAccountRootNodeViewModel)
            {
                //it's a root item
                return base.GetNodesForClipboard(nodes);
            }

            // One record per folder node; for example, folder 42 under folder 7 gives FolderId 42,
            // ParentFolderId 7 and ViewModelType ContactsFolderViewModel, which is the type
            // CanDrop checks. A parent that is not a contacts node gives a null ParentFolderId.
            var result = new List<ContactsViewModelData>();

            foreach (var item in items)
            {
                ulong? parentId = (item.Parent as ContactsAccountItemNode)?.ViewModel?.Id;
                result.Add(new ContactsViewModelData
                {
                    IsChecked = item.ViewModel.IsChecked,
                    FolderName = item.ViewModel?.Name,
                    AccountGuid = item.ViewModel.Account?.Account?.Guid,
                    CanHaveChildren = item.ViewModel.CanHaveChildren,
                    ParentFolderId = parentId,
                    FolderId = item.ViewModel.Id,
                    ViewModelType = item.ViewModel.GetType()
                });
            }

            return result.ToArray();
        }

        /// <summary>
        /// New folders also need folder rights on the contacts account, on top of the base class's
        /// conditions.
        /// </summary>
        protected override bool OnNewFolderCommandCanExecute()
        {
            return base.OnNewFolderCommandCanExecute() && ViewModel.ContactsAccount.CanManipulateFolders;
        }

        /// <summary>
        /// Only folder view models are deleted; a node with any other view model does nothing here.
        /// </summary>
        protected override void OnDeleteCommandExecuted()
        {
            var thisNode = this;
            if (thisNode.ViewModel is ContactsFolderViewModel folderViewModel)
            {
                // The folder is unchecked before the question is asked, so it stays unchecked even
                // if the user declines.
                ViewModel.IsChecked = false;
                // After confirmation, the folder is deleted through its view model, and
                // ContactsFolderDeleted is published with this node as data.
                if (AskForConfirmation(TreeEventType.DeleteContactsFolderPermanently, folderViewModel.Name))
                {
                    var folderNodes = new List<ContactsFolderViewModel>();
                    folderNodes.Add(folderViewModel);
                    folderNodes.AddRange(Children.Cast<ContactsAccountItemNode>().Select(c => c.ViewModel as ContactsFolderViewModel));

                    folderViewModel.Delete();

                    TreeObserver.OnNext(new TreeEventArgs
                    {
                        EventType = TreeEventType.ContactsFolderDeleted,
                        Data = this
                    });
                }
            }
        }
        /// <summary>
        /// Permanent deletion takes the same confirmation and delete path as the ordinary delete
        /// command.
        /// </summary>
        protected override void OnDeletePermanentlyCommandExecuted()
        {
            OnDeleteCommandExecuted();
        }

        protected override Organizer.Common.Interfaces.IFolder CreateNewFolder()
        {
            return new Folder();
        }

        protected override AccountItemNode CreateAccountItemNode(IObserver<TreeEventArgs> observer, AccountItemViewModel viewModel)
        {
            return contactsAccountNodeFactory(TreeObserver, viewModel as ContactsAccountItemViewModel);
        }

        /// <summary>
        /// The gate reads the clipboard through OnPasteContactsCanExecute, while the records come
        /// from the data argument. Only the first record is used, and the copy itself is left to
        /// whoever handles PasteContactsFolder.
        /// </summary>
        public void PasteContacts(IDataObject data)
        {
            if (OnPasteContactsCanExecute() && data.GetDataPresent(typeof(ContactsViewModelData[])))
            {
                var items = data.GetData(typeof(ContactsViewModelData[])) as ContactsViewModelData[];

                if (items?.Length > 0)
                {
                    var sourceNodeData = items[0];

                    TreeObserver.OnNext(new TreeEventArgs
                    {
                        EventType = TreeEventType.PasteContactsFolder,
                        Data = new ContactsPasteData
                        {
                            SourceNodeData = sourceNodeData,
                            TargetNode = this
                        }
                    });
                }
            }
        }

        /// <summary>
        /// Base-class paste entry point; it follows the same steps as PasteContacts.
        /// </summary>
        public override void Paste(IDataObject data)
        {
            if (OnPasteContactsCanExecute() && data.GetDataPresent(typeof(ContactsViewModelData[])))
            {
                var items = data.GetData(typeof(ContactsViewModelData[])) as ContactsViewModelData[];

                if (items?.Length > 0)
                {
                    var sourceNodeData = items[0];

                    TreeObserver.OnNext(new TreeEventArgs
                    {
                        EventType = TreeEventType.PasteContactsFolder,
                        Data = new ContactsPasteData
                        {
                            SourceNodeData = sourceNodeData,
                            TargetNode = this
                        }
                    });
                }
            }
        }

        /// <summary>
        /// Copies a source folder node under this node. A new folder named after the source with '
        /// - Copy' appended gets the source's check state and contacts. Each source child is then
        /// copied under the new node by recursion, so copying 'Family' with child 'Kids' adds
        /// 'Family - Copy' holding 'Kids - Copy'.
        /// </summary>
        public void PasteNode(ContactsAccountItemNode sourceNode, string sourceNodeName)
        {
            if (!(sourceNode is null))
            {
                var sourceViewModel = sourceNode.ViewModel;
                var children = sourceNode.Children?.Cast<ContactsAccountItemNode>().ToList();

                IsExpanded = sourceNode.Parent.IsExpanded;
                //create new folder
                var folder = ViewModel.CreateContactsFolder($"{sourceViewModel.Name} - Copy", false);
                folder.IsChecked = sourceViewModel.IsChecked;
                var folderNode = CreateViewModel(ViewModel.Account, folder);
                var node = CreateAccountItemNode(TreeObserver, folderNode) as ContactsAccountItemNode;

                //copy the contacts childrens
                var contacts = sourceViewModel.ContactsAccount.Contacts.GetByFolderId(sourceViewModel.Id);
                // Contacts are looked up by the source folder's Id and handed to the new node's
                // account to copy into the new folder.
                node?.ViewModel?.ContactsAccount.Contacts.CopyContacts(contacts, folder, true);

                //copy sub folders
                foreach (var child in children)
                {
                    var childViewModel = child?.ViewModel;
                    childViewModel.ParentFolderId = folder.Id;
                    // The new node becomes the target of the recursive call, so each level's copy
                    // lands under the copy of its parent.
                    node?.PasteNode(child, childViewModel?.Name);
                }

                // Insertion happens only after the whole copied subtree has been built.
                Children.InsertSorted(node, Comparer);
                return;
            }

            // A null source clears the clipboard and reports the missing folder's name through
            // CopiedContactsFolderNotFound.
            clipboard.Clear();
            TreeObserver.OnNext(new TreeEventArgs
            {
                EventType = TreeEventType.CopiedContactsFolderNotFound,
                Data = sourceNodeName
            });
        }

        public override void Copy(SharpTreeNode[] nodes)
        {
            var data = GetDataObject(nodes);
            if (data is not null)
            {
                clipboard.SetDataObject(data, false);
            }
        }

        /// <summary>
        /// Deletes each node in the array that has a ContactsFolderViewModel reporting IsDeletable,
        /// with no confirmation and no tree event; all other nodes are skipped.
        /// </summary>
        public override void Delete(SharpTreeNode[] nodes)
        {
            foreach (var item in nodes.OfType<ContactsAccountItemNode>())
            {
                if ((item.ViewModel as ContactsFolderViewModel) is { } folderViewModel &&
                    folderViewModel.IsDeletable)
                {
                    folderViewModel.Delete();
                }
            }
        }

        public bool CanCopySingle()
        {
            return (this?.ViewModel as ContactsFolderViewModel) is not null;
        }

        public bool CanPasteContacts(System.Windows.IDataObject data, System.Windows.DragDropKeyStates keyStates)
        {
            // Only the first record decides, through CanDrop; data without ContactsViewModelData[]
            // gives false.
            var hasSupportedDropFormat = false;

            if (data.GetDataPresent(typeof(ContactsViewModelData[])))
            {
                if (data.GetData(typeof(ContactsViewModelData[])) is ContactsViewModelData[] items)
                    hasSupportedDropFormat = CanDrop(items[0]);
            }

            return hasSupportedDropFormat;
        }

        public override void Drop(DragEventArgs e, int index)
        {
        }

        /// <summary>
        /// The contacts folders being dragged (as CanPasteContacts reads them) over this node.
        /// </summary>
        public override IDropContext GetDropContext(DragEventArgs eventArgs)
        {
            return new ContactsDropContext(eventArgs.Data.GetData(typeof(ContactsViewModelData[])), this);
        }

        /// <summary>
        /// Folders are copied or moved here alike, when the first of them may be dropped (CanDrop).
        /// </summary>
        protected override DropOptions GetDropOptions(object dropObject)
        {
            // An empty array or any other drop object fails the pattern before items[0] is read,
            // giving false for both options.
            bool canDrop = dropObject is ContactsViewModelData[] { Length: > 0 } items && CanDrop(items[0]);
            return new DropOptions(canDrop, canDrop);
        }

        /// <summary>
        /// Pairs the raw drag data, which is null when no ContactsViewModelData[] is present, with
        /// the target node.
        /// </summary>
        private sealed class ContactsDropContext(object dropData, AccountItemNode node) : IDropContext
        {
            public object DropData { get; } = dropData;

            public AccountItemNode Node { get; } = node;
        }

        public override int CompareTo(SharpTreeNode other)
        {
            // Direct comparison and sorted insertion use the same injected comparer, so they order
            // nodes alike.
            return Comparer.Compare(this, other);
        }
    }
}
