/*
 * Supplies the contacts-specific parts of the shared account tree data source. On Load, it builds
 * the account root node from the account's root folder, and it creates folder nodes through
 * injected view model and node factories. When the base class reports a FolderUpdated change, the
 * changed properties are copied onto the target node's view model, and a folder that should no
 * longer be shown is removed. The data source also sets the initial check state of added nodes and
 * hides folders whose names are marked hidden from the UI. NodeReplacing reads true for the
 * duration of a base ReplaceNode call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using OfficeSuite.Contacts.Common;
using OfficeSuite.Contacts.Core;
using OfficeSuite.Contacts.Storage.Entities;
using OfficeSuite.Contacts.Wpf.Extensions;
using OfficeSuite.Framework;
using OfficeSuite.Organizer.Common.Interfaces;
using OfficeSuite.Organizer.Core;
using OfficeSuite.Organizer.Core.Messages;
using OfficeSuite.Organizer.Wpf.Controls.TreeView;
using OfficeSuite.Controls.Wpf.SharpTreeView;

namespace OfficeSuite.Contacts.Wpf.Controls.TreeView
{
    public class ContactsAccountItemsDataSource : AccountItemsDataSource
    {
        private readonly IContactsApplication application;
        private readonly Func<IContactsAccount, Folder, bool, ContactsFolderViewModel> contactsFolderViewModelFactory;
        /// <summary>
        /// Builds the account root view model that Load wraps as Root.
        /// </summary>
        private readonly Func<IContactsAccount, Folder, bool, ContactsAccountRootViewModel> accountRootViewModelFactory;
        private readonly Func<IObserver<TreeEventArgs>, ContactsAccountItemViewModel, ContactsAccountItemNode> accountItemNodeFactory;

        public ContactsAccountItemsDataSource(IContactsApplication application, IContactsAccount account,
                                              ILogger logger,
                                              IObserver<TreeEventArgs> treeObserver,
                                              IDispatcher dispatcher,
                                              Func<IContactsAccount, Folder, bool, ContactsFolderViewModel> contactsFolderViewModelFactory,
                                              Func<IContactsAccount, Folder, bool, ContactsAccountRootViewModel> accountRootViewModelFactory,
                                              Func<IObserver<TreeEventArgs>, ContactsAccountItemViewModel, ContactsAccountItemNode> accountItemNodeFactory,
                                              IComparer<SharpTreeNode> comparer) :
            base(application, account, logger, treeObserver, dispatcher, comparer)
        {
            ContactsAccount = account;
            this.application = application;
            this.accountRootViewModelFactory = accountRootViewModelFactory;
            this.contactsFolderViewModelFactory = contactsFolderViewModelFactory;
            this.accountItemNodeFactory = accountItemNodeFactory;
        }

        public IContactsAccount ContactsAccount { get; }
        #region Helper properties
        private bool nodereplacing;

        public bool NodeReplacing => nodereplacing;
        #endregion

        public override Type ViewModelType => typeof(ContactsFolderViewModel);

        /// <summary>
        /// The as-cast passes null for an IFolder that is not a storage Folder.
        /// </summary>
        protected override AccountItemNode CreateNode(IFolder folder) =>
                accountItemNodeFactory(treeObserver, contactsFolderViewModelFactory(ContactsAccount, folder as Folder, IsTreeObserverEnabled));

        /// <summary>
        /// Builds a node around a ContactsFolderComparerViewModel, created directly with the
        /// application and the folder view model factory instead of through the normal folder view
        /// model factory.
        /// </summary>
        protected override AccountItemNode CreateComparerNode(IFolder folder)
        {
            var viewModel = new ContactsFolderComparerViewModel(logger, treeObserver,
                                                                application, contactsFolderViewModelFactory,
                                                                ContactsAccount, folder as Folder);
            return accountItemNodeFactory(treeObserver, viewModel);
        }


        /// <summary>
        /// Acts only when the target's view model is a contacts one and the update carries a
        /// storage Folder. Each property is copied only if its name is in UpdatedProperties and its
        /// value differs, so untouched properties are not reassigned.
        /// </summary>
        protected override void OnFolderUpdate(FolderUpdated<IFolder> args, AccountItemNode node, AccountItemNode targetNode, ref bool needsResort)
        {
            if (targetNode.ViewModel is ContactsAccountItemViewModel viewModel)
            {
                if (args.Folder is Folder folder)
                {
                    if (args.UpdatedProperties.Contains("ParentFolderId"))
                    {
                        if (viewModel.ParentFolderId != folder.ParentFolderId)
                            viewModel.ParentFolderId = folder.ParentFolderId;
                    }

                    if (args.UpdatedProperties.Contains("IsRoot"))
                    {
                        if (viewModel.IsRoot != folder.IsRoot)
                            viewModel.IsRoot = folder.IsRoot;
                    }

                    if (args.UpdatedProperties.Contains("IsChecked"))
                    {
                        if (viewModel.IsChecked != folder.IsChecked)
                            viewModel.IsChecked = folder.IsChecked;
                    }

                    if (args.UpdatedProperties.Contains("UserPrivileges"))
                    {
                        // Privileges and read-only state apply to folder view models only; other
                        // view models ignore them.
                        if (viewModel is ContactsFolderViewModel folderViewModel)
                        {
                            folderViewModel.SetUserPrivilages(folder.UserPrivileges);
                        }
                    }

                    if (args.UpdatedProperties.Contains("IsReadOnly"))
                    {
                        if (viewModel is ContactsFolderViewModel folderViewModel)
                        {
                            folderViewModel.IsReadOnly = folder.IsReadOnly;
                        }
                    }

                    // Checked after the properties are applied, using the folder's own
                    // ShouldShowInTreeView(), so a folder that becomes hidden is removed from the
                    // tree.
                    if (!folder.ShouldShowInTreeView())
                    {
                        RemoveNode(folder);
                    }
                }
            }
        }

        protected override void OnNodeAdded(AccountItemNode node, IFolder folder)
        {
            // An explicit check state is copied as is. Without one, a folder with Id 0 starts
            // unchecked and any other folder starts checked; for example, Id 15 becomes true.
            if (!folder.IsChecked.HasValue)
            {
                //toggle the check state only for the new folder
                if (folder.Id == 0)
                    node.ViewModel.IsChecked = false;
                else
                    node.ViewModel.IsChecked = true;
            }
            else
            {
                node.ViewModel.IsChecked = folder.IsChecked;
            }
        }

        public override void Load()
        {
            // The base load runs first; the root node is then built from the account's root folder
            // and assigned to Root.
            base.Load();

            var folder = ContactsAccount.Folders.GetRootFolder();
            ContactsAccountRootViewModel rootViewModel = accountRootViewModelFactory(ContactsAccount, folder, IsTreeObserverEnabled);
            Root = accountItemNodeFactory(treeObserver, rootViewModel);
        }

        protected override void ReplaceNode(IFolder folder, AccountItemNode targetNode)
        {
            // The flag brackets the base replacement, so NodeReplacing reads true only during it.
            nodereplacing = true;
            base.ReplaceNode(folder, targetNode);
            nodereplacing = false;
        }

        #region Overrides
        /// <summary>
        /// Overridden method to include custom folders to be hidden.
        /// </summary>
        /// <param name="folder">Folder to check</param>
        /// <returns>True if the folder should be showed</returns>
        protected override bool ShouldShowInTreeView(IFolder folder)
        {
            // A folder must pass the base test and also must not have a name marked hidden by
            // IsHiddenFromUiFolderName.
            return base.ShouldShowInTreeView(folder) && !folder.Name.IsHiddenFromUiFolderName();
        }

        public override bool IsFolderDefaultItem(IFolder folder)
        {
            // Root folders are never default items. A non-root folder is one only if it is a
            // storage Folder whose CanManipulate() returns true; any other IFolder gives false.
            if (!folder.IsRoot)
            {
                if (folder is Folder folderEntity)
                {
                    return folderEntity.CanManipulate();
                }
            }

            return false;
        }
        #endregion
    }
}
