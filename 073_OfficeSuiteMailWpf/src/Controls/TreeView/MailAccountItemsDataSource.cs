using System;
using System.Collections.Generic;
using OfficeSuite.Controls.Wpf.SharpTreeView;
using OfficeSuite.Framework;
using OfficeSuite.Mail.Common.Enums;
using OfficeSuite.Mail.Core;
using OfficeSuite.Mail.Storage.Entities;
using OfficeSuite.Organizer.Common.Interfaces;
using OfficeSuite.Organizer.Core.Messages;
using OfficeSuite.Organizer.Wpf.Controls.TreeView;

namespace OfficeSuite.Mail.Wpf.Controls.TreeView
{
    /// <summary>
    /// The folder tree of one mail account: its root, then its folders as they are created,
    /// changed and deleted. The inbox is the item that is selected first.
    /// </summary>
    public class MailAccountItemsDataSource : AccountItemsDataSource
    {
        private readonly Func<IMailAccount, Folder, MailFolderViewModel> mailFolderViewModelFactory;
        private readonly Func<IMailAccount, Folder, MailAccountRootViewModel> accountRootViewModelFactory;
        private readonly Func<IObserver<TreeEventArgs>, MailAccountItemViewModel, MailAccountItemNode> accountItemNodeFactory;

        public MailAccountItemsDataSource(IMailApplication application, IMailAccount mailAccount, ILogger logger,
            IObserver<TreeEventArgs> treeObserver, IDispatcher dispatcher,
            Func<IMailAccount, Folder, MailFolderViewModel> mailFolderViewModelFactory,
            Func<IMailAccount, Folder, MailAccountRootViewModel> accountRootViewModelFactory,
            Func<IObserver<TreeEventArgs>, MailAccountItemViewModel, MailAccountItemNode> accountItemNodeFactory,
            IComparer<SharpTreeNode> comparer)
            : base(application, mailAccount, logger, treeObserver, dispatcher, comparer)
        {
            MailAccount = mailAccount;
            this.mailFolderViewModelFactory = mailFolderViewModelFactory;
            this.accountRootViewModelFactory = accountRootViewModelFactory;
            this.accountItemNodeFactory = accountItemNodeFactory;
        }

        public IMailAccount MailAccount { get; }

        public override Type ViewModelType => typeof(MailFolderViewModel);

        public override bool IsFolderDefaultItem(IFolder folder) =>
            folder is Folder mailFolder && mailFolder.FolderAttributes.HasFlag(MailFolderAttributes.Inbox);

        protected override AccountItemNode CreateNode(IFolder folder) =>
            accountItemNodeFactory(treeObserver, mailFolderViewModelFactory(MailAccount, folder as Folder));

        protected override AccountItemNode CreateComparerNode(IFolder folder) => CreateNode(folder);

        protected override void OnNodeAdded(AccountItemNode node, IFolder folder)
        {
        }

        protected override void OnFolderUpdate(FolderUpdated<IFolder> args, AccountItemNode node, AccountItemNode targetNode, ref bool needsResort)
        {
            if (targetNode.ViewModel is MailFolderViewModel viewModel && args.Folder is Folder folder)
            {
                viewModel.UnreadMessagesCount = folder.UnreadCount;
            }
        }

        public override void Load()
        {
            base.Load();

            MailAccountRootViewModel rootViewModel = accountRootViewModelFactory(MailAccount, MailAccount.Folders.RootFolder);
            Root = accountItemNodeFactory(treeObserver, rootViewModel);
        }
    }
}
