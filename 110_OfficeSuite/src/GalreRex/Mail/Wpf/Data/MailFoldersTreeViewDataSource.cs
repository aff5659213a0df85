using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;

using GalreRex.Framework;
using GalreRex.Mail.Common.Enums;
using GalreRex.Mail.Common.Interfaces;
using GalreRex.Mail.Core;
using GalreRex.Mail.Storage.Entities;
using GalreRex.Organizer.Storage.Entities;
using GalreRex.Mail.Wpf.Common;
using OfficeSuite.Organizer.Wpf.Events;
using GalreRex.Mail.Wpf.Messages;
using GalreRex.Mail.Wpf.Presentation;
using GalreRex.Mail.Wpf.Resources;
using GalreRex.Mail.Wpf.ViewModels;
using Telerik.Windows.Controls;
using GalreRex.Mail.Core.Messages;
using MiraLor.Localization;


namespace GalreRex.Mail.Wpf.Data
{
    public class MailFoldersTreeViewDataSource : ITreeViewDataSource, IDisposable
    {
        private readonly IDispatcher dispatcher;
        private readonly ILogger logger;
        private bool isLoaded;
        private readonly IMailAccount mailAccount;
        private readonly IApplication application;
        private readonly ILocalization localization;
        private readonly Account account;
        private bool disposedValue = false;

        #region "Event Handlers"


        public event EventHandler<MailFolderItemEventArgs> MailFolderItemMaterialized;
        
        public event EventHandler<MailFolderItemEventArgs> MailFolderItemDestroying;
        #endregion
        #region "Properties"

        public AccoutRootTreeItemViewModel Root { get; private set; }

        #endregion

        #region "Constructors"

        public MailFoldersTreeViewDataSource(Account account, IApplication application, ILocalization localization,ILogger logger, IDispatcher dispatcher)
        {
            this.dispatcher = dispatcher;
            this.logger = logger;
            mailAccount = application.GetMailAccount(account);
            this.application = application;
            this.account = account;
            this.localization = localization;
        }

        public Account Account => account;

        #endregion

        #region "Event Handlers"
        private async void MailAccount_SubfoldersCountChanged(object sender, long e)
        {
            dispatcher.VerifyAccess();

            try
            {
                var subfoldersCounts = await Task.Run(() =>
                {
                    return mailAccount.Folders.HasSubfolders(new[] { e });

                });

                logger.Log(LogType.Debug, $"HandleUnreadCountChange: subfoldersCounts = {subfoldersCounts?.Count()}");

                foreach (var folder in subfoldersCounts)
                {
                    dispatcher.VerifyAccess();
                    var treeItem = FlatData.SingleOrDefault(f => f.Id == folder.Key);
                    if (treeItem != null)
                    {
                        logger.Log(LogType.Debug, $"HandleUnreadCountChange: Updating Folder {treeItem.Name}, FolderId={treeItem.Id}, HasItems={folder.Value}");
                        logger.Log(LogType.Debug, $"HandleUnreadCountChange: Previous Value of HasItems={treeItem.HasItems}" );

                        treeItem.HasItems = folder.Value;
                    }
                    else
                    {
                        logger.Log(LogType.Debug, $"HandleUnreadCountChange: Folder not found in the treeview FolderId={folder.Key}, probably it is not yet materialized in the treeview.");
                    }
                }
            }
            catch (Exception ex)
            {
                logger.LogException(ex);
            }
        }

        private async void MailAccount_UnreadCountChanged(object sender, long e)
        {
            dispatcher.VerifyAccess();
            try
            {
                var folderUnreadCounts = await Task.Run(() =>
                {
                    return mailAccount.Folders.GetFoldersUnreadCount(new[] { e });

                });

                foreach (var folderUnreadCount in folderUnreadCounts)
                {
                    if (FlatData.SingleOrDefault(f => f.Id == folderUnreadCount.Key) is TreeViewItemViewModel folderItem)
                    {
                        folderItem.UnreadMessages.Count = (int)folderUnreadCount.Value;
                    }
                }
            }
            catch (Exception ex)
            {
                logger.LogException(ex);
            }
        }
        #endregion

        void ThrowIfLoaded()
        {
            if (isLoaded)
            {
                throw new InvalidOperationException("DataSource can be loaded only once");
            }
        }

        public void Load()
        {
            ThrowIfLoaded();
            mailAccount.UnreadCountChanged -= MailAccount_UnreadCountChanged;
            mailAccount.SubfoldersCountChanged -= MailAccount_SubfoldersCountChanged;

            mailAccount.UnreadCountChanged += MailAccount_UnreadCountChanged;
            mailAccount.SubfoldersCountChanged += MailAccount_SubfoldersCountChanged;

            mailAccount.MailFoldersDeleted -= MailAccount_MailFoldersDeleted;
            mailAccount.MailFoldersDeleted += MailAccount_MailFoldersDeleted;

            mailAccount.MailFolderUpdated -= MailAccount_MailFolderUpdated;
            mailAccount.MailFolderUpdated += MailAccount_MailFolderUpdated;

            mailAccount.MailFolderCreated -= MailAccount_MailFolderCreated;
            mailAccount.MailFolderCreated += MailAccount_MailFolderCreated;

            PopulateHierarchicalData(mailAccount.Folders.GetRootFolder());
            isLoaded = true;
        }
        private bool IsUiVisible(Folder folder)
        {
            return folder != null && !folder.FolderFlags.HasFlag(FolderFlags.Virtual | FolderFlags.ConversationView) && !folder.FolderFlags.HasFlag(FolderFlags.ConversationView | FolderFlags.Virtual);
        }

        private void MailAccount_MailFolderCreated(object sender, GalreRex.Mail.Core.Messages.MailFolderCreated e)
        {
            var newFolder = e.Folder;
            if (IsUiVisible(newFolder))
            {
                try
                {
                    if (FlatData.SingleOrDefault(f => f.Id == newFolder.Id) is null)
                    {
                        AddFolder(newFolder);
                    }
                }
                catch (Exception ex)
                {
                    logger.LogException(ex);
                }
            }
        }

        private void MailAccount_MailFolderUpdated(object sender, MailFolderUpdatedEventArgs e)
        {
            var updatedFolder = e.Folder;
            if (IsUiVisible(updatedFolder))
            {
                try
                {
                    var folderItem = FlatData.SingleOrDefault(f => f.Id == updatedFolder.Id);
                    if (folderItem != null)
                    {
                        if (folderItem is TreeViewItemViewModel folder)
                        {
                            logger.Log(LogType.Debug, $"HandleFoldersUpdatedInDatabase: Updating folder {folder.Name}, HasItems={folder.HasItems}");

                            if (e.UpdatedProperties.Contains("ParentFolderId"))
                            {
                               logger.Log(LogType.Debug, $"HandleFoldersUpdatedInDatabase: remove/add {folder.Name}, HasItems={folder.HasItems}");
                                    
                                RemoveFolder(folder);
                                AddFolder(updatedFolder);
                            }
                            if (e.UpdatedProperties.Contains("FolderFlags"))
                            {
                                if (updatedFolder.FolderFlags.HasFlag(FolderFlags.Outbox))
                                {
                                    RemoveFolder(folderItem);
                                }
                                else
                                {
                                    folder.FolderFlags = updatedFolder.FolderFlags;
                                }
                            }
                            if (e.UpdatedProperties.Contains("Name"))
                            {
                                folder.Name = updatedFolder.Name;
                            }
                            if (e.UpdatedProperties.Contains("FolderAttributes"))
                            {
                                folder.MailFolderAttributes = updatedFolder.FolderAttributes;
                            }
                        }
                    }
                    else
                    {
                        AddFolder(updatedFolder);
                    }
                }
                catch (Exception ex)
                {
                    logger.LogException(ex);
                }
            }

        }

        private void MailAccount_MailFoldersDeleted(object sender, MailFoldersDeleted e)
        {
            try
            {
                foreach (var folder in e.Folders)
                {
                    var treeItem = FlatData.SingleOrDefault(f => f.Id == folder.Id);
                    RemoveFolder(treeItem);
                }
            }
            catch (Exception ex)
            {
                logger.LogException(ex);
            }
        }

        private void AddFolder(Folder folder)
        {
            dispatcher.VerifyAccess();
            if ((IsValidTreeViewItem(folder.FolderFlags)) && !FlatData.Any(f => f.Id == folder.Id))
            {
                TreeViewItemViewModelBase parentNode = null;

                folder = mailAccount.Folders.GetFolders(new[] { folder.Id }).First();

                if (!folder.IsRoot)
                {
                    var findParent = FlatData.FirstOrDefault(f => f.Id == folder.ParentFolderId);
                    if (findParent != null && findParent.IsExpanded)
                    {
                        parentNode = new TreeViewItemViewModel(mailAccount, folder, findParent,
                            OnItemExpanding, OnItemCollapsing);
                        findParent.Items.InsertSorted(parentNode, new TreeViewItemSortComparator());
                    }
                }
                else
                {
                    parentNode = Root = new AccoutRootTreeItemViewModel(mailAccount, folder, localization,
                        OnItemExpanding, OnItemCollapsing);
                }

                if (parentNode != null)
                {
                    MailFolderItemMaterialized?.Invoke(this, new MailFolderItemEventArgs() { Item = parentNode });
                    if (parentNode.IsInbox && parentNode.HasItems)
                    {
                        parentNode.IsExpanded = true;
                    }
                }
            }

        }

        private void RemoveFolder(TreeViewItemViewModelBase folder)
        {
            dispatcher.VerifyAccess();
            if (folder is TreeViewItemViewModel)
            {
                MailFolderItemDestroying?.Invoke(this, new MailFolderItemEventArgs() { Item = folder });
                (folder as TreeViewItemViewModel).Parent.Items.Remove(folder);
            }
        }

        private void PopulateHierarchicalData(Folder rootFolder)
        {
            AccoutRootTreeItemViewModel root = null;
            if (rootFolder != null)
            {
                root = new AccoutRootTreeItemViewModel(mailAccount, rootFolder, localization,
                    OnItemExpanding, OnItemCollapsing);
                Root = root;
                Root.IsExpanded = true;
            }
        }

        private IEnumerable<TreeViewItemViewModelBase> EnumerateItems(TreeViewItemViewModelBase root)
        {
            yield return root;
            foreach (var child in root.Items)
            {
                foreach (var childItem in EnumerateItems(child))
                {
                    yield return childItem;
                }
            }
        }

        private IEnumerable<TreeViewItemViewModelBase> FlatData
        {
            get
            {
                dispatcher.VerifyAccess();

                return this.EnumerateItems(Root);
            }
        }


        private bool IsValidTreeViewItem(FolderFlags folderFlags)
        {
            return (!folderFlags.HasFlag(FolderFlags.Outbox)
                && !folderFlags.HasFlag(FolderFlags.PublicFolder)
                && !folderFlags.HasFlag(FolderFlags.Virtual | FolderFlags.ConversationView));
        }
        protected virtual void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                if (disposing)
                {
                    mailAccount.UnreadCountChanged -= MailAccount_UnreadCountChanged;
                    mailAccount.SubfoldersCountChanged -= MailAccount_SubfoldersCountChanged;
                    mailAccount.MailFoldersDeleted -= MailAccount_MailFoldersDeleted;
                    mailAccount.MailFolderUpdated -= MailAccount_MailFolderUpdated;
                    mailAccount.MailFolderCreated -= MailAccount_MailFolderCreated;
                }
                disposedValue = true;
            }
        }

        public void Dispose()
        {
            Dispose(disposing: true);
        }

        private async void OnItemExpanding(object sender, EventArgs eventArgs)
        {
            dispatcher.VerifyAccess();
            var treeViewItem = (sender as TreeViewItemViewModelBase);
            var folders = await Task.Run(() =>
            {
                return mailAccount.Folders.GetSubFolders(treeViewItem.Id);

            });
            foreach (var folder in folders)
            {
                AddFolder(folder);
            }
        }

        private class TreeViewItemSortComparator : IComparer<TreeViewItemViewModelBase>
        {
            public int Compare(TreeViewItemViewModelBase x, TreeViewItemViewModelBase y)
            {
                if (GetSpecialFolderIndexOf(x) > GetSpecialFolderIndexOf(y))
                {
                    return 1;
                }
                if (GetSpecialFolderIndexOf(x) < GetSpecialFolderIndexOf(y))
                {
                    return -1;
                }
                return x.Name.CompareTo(y.Name);
            }

            private int GetSpecialFolderIndexOf(TreeViewItemViewModelBase treeViewItemViewModel)
            {
                if (treeViewItemViewModel is TreeViewItemViewModel)
                {
                    var specialItemViewModel = treeViewItemViewModel as TreeViewItemViewModel;
                    if (specialItemViewModel.IsInbox)
                    {
                        return 0;
                    }
                    if (specialItemViewModel.IsSent)
                    {
                        return 1;
                    }
                    if (specialItemViewModel.IsTrash)
                    {
                        return 2;
                    }
                    if (specialItemViewModel.IsDrafts)
                    {
                        return 3;
                    }
                    if (specialItemViewModel.IsJunk)
                    {
                        return 4;
                    }
                    if (specialItemViewModel.IsArchive)
                    {
                        return 5;
                    }
                }
                else if (treeViewItemViewModel is AccoutRootTreeItemViewModel)
                {
                    return 0;
                }
                return 6;// generic folders go last
            }
        }


        private void OnItemCollapsing(object sender, EventArgs eventArgs)
        {
            var treeViewItem = (sender as TreeViewItemViewModelBase);
            foreach (var childItem in treeViewItem.Items.ToArray())
            {
                MailFolderItemDestroying?.Invoke(this, new MailFolderItemEventArgs() { Item = childItem });
                treeViewItem.Items.Remove(childItem);
            }
        }

    }
}
