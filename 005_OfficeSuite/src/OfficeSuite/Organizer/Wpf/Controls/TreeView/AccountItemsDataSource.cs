/*
 * Keeps a tree of nodes for one account's folders in step with the account's folder created,
 * updated and deleted events. Load subscribes the three handlers and Dispose removes them. Each
 * handler does nothing while HostState is CreatingNewNode, and it logs exceptions instead of
 * letting them escape. Subclasses decide how nodes are built, which folder is the default item,
 * and how an update affects sort order through a throwaway comparer node. Lookups walk the tree
 * depth-first from Root, and every change to the tree must run on the dispatcher's thread.
 */
#nullable enable

using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

using OfficeSuite.Organizer.Common.Interfaces;
using OfficeSuite.Framework;
using OfficeSuite.Organizer.Common.Enums;
using OfficeSuite.Organizer.Core;
using OfficeSuite.Organizer.Core.Messages;
using OfficeSuite.Controls.Wpf.SharpTreeView;

namespace OfficeSuite.Organizer.Wpf.Controls.TreeView
{
    public abstract class AccountItemsDataSource : IDisposable
    {
        private bool disposedValue;
        private readonly IApplication application;
        /// <summary>
        /// Re-entry guard for Account_FolderUpdated: a FolderUpdated raised while another one is
        /// being handled is ignored.
        /// </summary>
        private bool isProcessingEvent = false;

        protected readonly ILogger logger;
        protected readonly IObserver<TreeEventArgs> treeObserver;
        protected readonly IDispatcher dispatcher;

        /// <summary>
        /// Set once a created folder has been made the default item, so later default-like folders
        /// are not selected as well; IsTreeObserverEnabled resets it.
        /// </summary>
        private bool defaultItemSelected = false;
        private bool isTreeObserverEnabled = false;

        public abstract bool IsFolderDefaultItem(IFolder folder);
        protected abstract AccountItemNode CreateNode(IFolder folder);
        protected abstract AccountItemNode CreateComparerNode(IFolder folder);
        protected abstract void OnNodeAdded(AccountItemNode node, IFolder folder);

        public abstract Type ViewModelType { get; }

        public AccountItemsDataSource(
            IApplication application,
            IAccount account,
            ILogger logger,
            IObserver<TreeEventArgs> treeObserver,
            IDispatcher dispatcher,
            IComparer<SharpTreeNode> comparer)
        {
            Account = account;
            this.application = application;
            this.logger = logger;
            this.treeObserver = treeObserver;
            this.dispatcher = dispatcher;
        }

        public TreeViewHostState HostState { get; set; }

        public SharpTreeNode? Root { get; protected set; }

        public IAccount Account { get; private set; }

        /// <summary>
        /// Pre-order list of all loaded nodes. VerifyAccess runs when the property is read, but the
        /// walk is deferred until it is enumerated. Root must be set before enumerating.
        /// </summary>
        protected IEnumerable<AccountItemNode> FlatData
        {
            get
            {
                dispatcher.VerifyAccess();
                return EnumerateItems(Root!, false);
            }
        }

        /// <summary>
        /// Same walk, but it forces lazy children to load first, so folders in collapsed,
        /// never-expanded branches are found too, at the cost of loading them.
        /// </summary>
        protected IEnumerable<AccountItemNode> FlatDataEnsureChildren
        {
            get
            {
                dispatcher.VerifyAccess();
                return EnumerateItems(Root!, true);
            }
        }

        protected abstract void OnFolderUpdate(FolderUpdated<IFolder> args, AccountItemNode node, AccountItemNode targetNode, ref bool needsResort);

        public virtual void Load()
        {
            // Weak handlers let the account outlive this source without pinning it. Dispose
            // removes them.
            WeakEventManager<IAccount, FoldersDeleted<IFolder>>.AddHandler(Account, nameof(IAccount.FoldersDeleted), Account_FoldersDeleted);
            WeakEventManager<IAccount, FolderCreated<IFolder>>.AddHandler(Account, nameof(IAccount.FolderCreated), Account_FolderCreated);
            WeakEventManager<IAccount, FolderUpdated<IFolder>>.AddHandler(Account, nameof(IAccount.FolderUpdated), Account_FolderUpdated);
        }

        #region Node handling

        /// <summary>
        /// Recursive pre-order iterator. The root is yielded only if it is an AccountItemNode, so a
        /// plain root node is skipped while its children are still walked.
        /// </summary>
        private IEnumerable<AccountItemNode> EnumerateItems(SharpTreeNode root, bool ensureChildren)
        {
            if (root is AccountItemNode item)
            {
                yield return item;
            }

            if (ensureChildren)
            {
                root.EnsureLazyChildren();
            }

            foreach (var c in root.Children)
            {
                foreach (var d in EnumerateItems(c, ensureChildren))
                {
                    yield return d;
                }
            }
        }

        public IEnumerable<AccountItemNode> GetCheckedNodes()
        {
            // IsChecked is tri-state, and a null (indeterminate) value counts as unchecked.
            return FlatData.Where(d => d.ViewModel.IsChecked ?? false);
        }

        public AccountItemNode? GetNodeByFolderFlags(FolderFlags flags)
        {
            // HasFlag is true only when all bits of flags are set. With flags equal to zero it is
            // true for any value, so the first node would match.
            return FlatDataEnsureChildren.FirstOrDefault(f => f?.ViewModel?.FolderFlags.HasFlag(flags) ?? false);
        }

        /// <summary>
        /// The try encloses the whole loop, so an exception on one folder skips the remaining
        /// folders of the batch.
        /// </summary>
        private void Account_FoldersDeleted(object? sender, FoldersDeleted<IFolder> e)
        {
            if (HostState != TreeViewHostState.CreatingNewNode)
            {
                try
                {
                    foreach (IFolder folder in e.Folders)
                    {
                        RemoveNode(folder);
                    }
                }
                catch (Exception ex)
                {
                    logger.LogError(ex);
                }
            }
        }

        private void Account_FolderCreated(object? sender, FolderCreated<IFolder> e)
        {
            if (HostState == TreeViewHostState.CreatingNewNode)
            {
                return;
            }

            var folder = e.Folder;

            if (!folder.ShouldShowInTreeView())
            {
                return;
            }

            try
            {
                bool isSelected = false;
                bool isDefaultItem = false;
                // Only the first created folder that passes IsFolderDefaultItem since the last
                // reset becomes selected and current.
                if (!defaultItemSelected && IsFolderDefaultItem(folder))
                {
                    defaultItemSelected = true;
                    isDefaultItem = true;
                    isSelected = true;
                }
                AddNode(folder, isSelected, isDefaultItem);
            }
            catch (Exception ex)
            {
                logger.LogError(ex);
            }
        }

        /// <summary>
        /// Overridable filter used by AddNode. Account_FolderCreated also calls the extension
        /// directly first, so a created folder must pass both checks.
        /// </summary>
        protected virtual bool ShouldShowInTreeView(IFolder folder) => folder.ShouldShowInTreeView();

        /// <summary>
        /// A folder whose Id already has a node is skipped, so repeated events do not add
        /// duplicates. The folder is re-read from Account.Folders to get its latest state, falling
        /// back to the event's copy if that lookup finds nothing.
        /// </summary>
        private void AddNode(IFolder folder, bool select = false, bool current = false)
        {
            dispatcher.VerifyAccess();

            if (ShouldShowInTreeView(folder) && !FlatData.Any(f => f.ViewModel.Id == folder.Id))
            {
                AccountItemNode? node = null;
                var fetchedFolder = Account.Folders.GetFolders(new[] { folder.Id }).FirstOrDefault();
                if (fetchedFolder != null)
                {
                    folder = fetchedFolder;
                }

                // Root folders never get a node here. A child is inserted only when its parent
                // node exists and its children are already loaded; under a still-lazy parent
                // nothing is inserted, and OnNodeAdded is not called.
                if (!folder.IsRoot)
                {
                    var parentNode = FlatData.FirstOrDefault(f => f.ViewModel.Id == folder.ParentFolderId);
                    if (parentNode != null && !parentNode.LazyLoading)
                    {
                        node = CreateNode(folder);
                        // Inserting with the parent's comparer keeps the siblings in sorted order.
                        parentNode.Children.InsertSorted(node, parentNode.Comparer);
                    }
                }

                if (node != null)
                {
                    node.IsSelected = select;
                    node.IsCurrent = current;
                    OnNodeAdded(node, folder);
                }
            }
        }

        public bool IsTreeObserverEnabled
        {
            get
            {
                return isTreeObserverEnabled;
            }
            set
            {
                // true clears defaultItemSelected so the next default folder created gets
                // selected; false sets it so creation events select nothing.
                isTreeObserverEnabled = value;
                defaultItemSelected = !isTreeObserverEnabled;
            }
        }

        /// <summary>
        /// Climbs ParentFolderId links up to 0, pushing each folder found, then walks down from
        /// Root. Example: folder 7 has parent 3, whose parent is 0. The stack pops 3, which must be
        /// Root's Id, then searches Root's loaded children for 7. A chain of one folder skips the
        /// loop and returns Root unchecked; a folderId of 0 returns null.
        /// </summary>
        public AccountItemNode? FindNode(ulong folderId)
        {
            var stack = new Stack<IFolder>();
            IFolder? folder = null;

            while (folderId > 0)
            {
                folder = Account.Folders.GetFolder(folderId);
                if (folder != null)
                {
                    stack.Push(folder);
                }
                // A missing folder ends the climb, because a null folder yields 0.
                folderId = folder?.ParentFolderId ?? 0;
            }

            AccountItemNode? result = null;

            if (stack.Count > 0)
            {
                result = Root as AccountItemNode;
                folder = stack.Pop();
                while (stack.Count > 0)
                {
                    // If Root's Id differs from the top of the chain, the search ends with no
                    // result. Root must match the topmost folder.
                    if (result?.ViewModel?.Id == folder.Id)
                    {
                        folder = stack.Pop();
                        result.EnsureLazyChildren();
                        result = result.Children.OfType<AccountItemNode>().FirstOrDefault(c => c.ViewModel!.Id == folder.Id);

                        if (result == null)
                        {
                            break;
                        }
                    }
                    else
                    {
                        result = null;
                        break;
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Remove-then-add rebuilds the node and places it in sorted order under its current
        /// parent, carrying over the selected and current flags. If that parent's children are not
        /// loaded, the node is not re-added.
        /// </summary>
        protected virtual void ReplaceNode(IFolder folder, AccountItemNode targetNode)
        {
            bool isSelected = targetNode.IsSelected;
            bool isCurrent = targetNode.IsCurrent;
            RemoveNode(targetNode);
            AddNode(folder, isSelected, isCurrent);
        }

        protected bool RemoveNode(AccountItemNode node)
        {
            dispatcher.VerifyAccess();

            var result = false;
            // Only nodes whose model is ViewModelType or derived from it are removed; otherwise
            // the result is false. Parent must be non-null.
            if (ViewModelType.IsAssignableFrom(node.Model!.GetType()))
            {
                result = node.Parent!.Children.Remove(node);
            }

            return result;
        }

        protected bool RemoveNode(IFolder folder)
        {
            var result = false;

            // SingleOrDefault throws if two nodes share an Id; AddNode's duplicate check is what
            // keeps Ids unique.
            var target = FlatData.SingleOrDefault(f => f.ViewModel.Id == folder.Id);
            if (target != null)
            {
                result = RemoveNode(target);
            }

            return result;
        }

        private void Account_FolderUpdated(object? sender, FolderUpdated<IFolder> e)
        {
            if (Root == null || HostState == TreeViewHostState.CreatingNewNode || isProcessingEvent)
            {
                return;
            }

            isProcessingEvent = true;

            var folder = e.Folder;

            try
            {
                var existingRequestNode = FlatData
                    .SingleOrDefault(f => f.ViewModel.Id == folder.Id);

                if (existingRequestNode != null)
                {
                    var exisitingRequestViewModel = existingRequestNode.ViewModel!;

                    if (exisitingRequestViewModel != null)
                    {
                        // Built from the updated folder while the existing node still holds the
                        // old values. A non-zero CompareTo means the sort position may change, so
                        // the node is rebuilt rather than edited in place. Each comparison
                        // therefore has to run before the matching view-model property is updated.
                        var comparerNode = CreateComparerNode(folder);
                        var replaceNode = false;

                        // A changed parent always means the node must move under another parent.
                        if (e.UpdatedProperties!.Contains(nameof(folder.ParentFolderId)))
                        {
                            replaceNode = true;
                        }
                        else
                        {
                            if (e.UpdatedProperties!.Contains(nameof(folder.FolderFlags))
                                && exisitingRequestViewModel.FolderFlags != folder.FolderFlags)
                            {
                                // A folder that became hidden loses its node.
                                if (folder.FolderFlags.HasFlag(FolderFlags.Hidden))
                                {
                                    RemoveNode(existingRequestNode);
                                }
                                else
                                {
                                    replaceNode = comparerNode.CompareTo(existingRequestNode) != 0;
                                    exisitingRequestViewModel.FolderFlags = folder.FolderFlags;
                                }
                            }
                            if (e.UpdatedProperties!.Contains(nameof(folder.Name))
                                && exisitingRequestViewModel.Name != folder.Name)
                            {
                                // This keeps the result of the flags check, so if both flags
                                // and name change, either comparison can trigger a re-sort.
                                replaceNode |= comparerNode.CompareTo(existingRequestNode) != 0;
                                exisitingRequestViewModel.Name = folder.Name;
                            }
                            // Subclasses compare their own properties and may set the resort flag.
                            OnFolderUpdate(e, comparerNode, existingRequestNode, ref replaceNode);
                        }

                        if (replaceNode)
                        {
                            ReplaceNode(folder, existingRequestNode);
                        }
                    }
                }
                else
                {
                    // An update for a folder with no node is handled as a creation, for example a
                    // folder that becomes visible.
                    AddNode(folder);
                }
            }
            catch (Exception ex)
            {
                logger.LogError(ex);
            }
            finally
            {
                // Cleared in finally so an exception does not leave updates blocked.
                isProcessingEvent = false;
            }
        }
        #endregion

        /// <summary>
        /// Removes the account event handlers and sets the flag. Subclasses release their own resources.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                if (disposing)
                {
                    WeakEventManager<IAccount, FoldersDeleted<IFolder>>.RemoveHandler(Account, nameof(IAccount.FoldersDeleted), Account_FoldersDeleted);
                    WeakEventManager<IAccount, FolderCreated<IFolder>>.RemoveHandler(Account, nameof(IAccount.FolderCreated), Account_FolderCreated);
                    WeakEventManager<IAccount, FolderUpdated<IFolder>>.RemoveHandler(Account, nameof(IAccount.FolderUpdated), Account_FolderUpdated);
                }
                disposedValue = true;
            }
        }

        /// <summary>
        /// Subclasses release their own resources by overriding Dispose(bool).
        /// </summary>
        public void Dispose()
        {
            Dispose(disposing: true);
        }
    }
}
