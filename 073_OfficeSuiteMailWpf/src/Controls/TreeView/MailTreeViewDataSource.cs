using System;
using System.Linq;
using MiraLor.LockedFeatures;
using OfficeSuite.Framework;
using OfficeSuite.Mail.Core;
using OfficeSuite.Organizer.Common.Data;
using OfficeSuite.Organizer.Core;
using OfficeSuite.Organizer.Wpf.Controls.TreeView;
using OfficeSuite.Organizer.Common.Interfaces;

namespace OfficeSuite.Mail.Wpf.Controls.TreeView
{
    /// <summary>
    /// The mail folder tree: one MailAccountItemsDataSource per mail account, and the selected
    /// folder as a view model.
    /// </summary>
    public class MailTreeViewDataSource : TreeViewDataSource<IMailAccount>
    {
        public MailTreeViewDataSource(
            ILogger logger,
            IApplication application,
            Func<IAccount, MailAccountItemsDataSource> accountDataSourceFactory,
            IObserver<TreeEventArgs> treeObserver,
            IUserManager userManager,
            ILockedFeatureDialogService lockedFeaturesDialogService)
            : base(logger, application, account => accountDataSourceFactory(account), treeObserver, userManager, lockedFeaturesDialogService)
        {
        }

        protected override void DataSourceRemoved(AccountItemsDataSource dataSource)
        {
            dataSource.Dispose();
        }

        protected override void OnSelectedItemChanged()
        {
            RaisePropertyChanged(nameof(SelectedMailAccountItemViewModel));
        }

        /// <summary>
        /// Setting a folder expands its ancestors and selects its node; a folder that is not in
        /// the tree leaves the selection as it is.
        /// </summary>
        public MailAccountItemViewModel SelectedMailAccountItemViewModel
        {
            get => SelectedItem?.Model as MailAccountItemViewModel;
            set
            {
                if (SelectedMailAccountItemViewModel != value)
                {
                    if (value == null)
                    {
                        SelectedItem = null;
                        return;
                    }

                    var treeNode = FindNode(value);
                    if (treeNode != null)
                    {
                        for (var parentNode = treeNode.Parent; parentNode != null; parentNode = parentNode.Parent)
                        {
                            parentNode.IsExpanded = true;
                        }

                        SelectedItem = treeNode;
                    }
                }
            }
        }

        public MailAccountItemViewModel GetInbox(Account account)
        {
            var dataSource = GetDataSource(account);
            return dataSource == null ? null : GetFolder(account, dataSource.MailAccount.Folders.InboxFolder.Id);
        }

        public MailAccountItemViewModel GetRoot(Account account) =>
            (GetDataSource(account)?.Root as AccountItemNode)?.ViewModel as MailAccountItemViewModel;

        public MailAccountItemViewModel GetFolder(Account account, ulong folderId) =>
            GetDataSource(account)?.FindNode(folderId)?.ViewModel as MailAccountItemViewModel;

        private MailAccountItemsDataSource GetDataSource(Account account) =>
            accountDataSources.OfType<MailAccountItemsDataSource>().FirstOrDefault(ds => ds.Account.Account == account);
    }
}
