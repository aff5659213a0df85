/*
 * Contacts-specific tree data source that holds one ContactsAccountItemsDataSource per account and
 * answers lookups by account: node replacement state, folders by id, the first checked folder and
 * the account root. It exposes the base selection as a typed view model property. Selecting a view
 * model expands its ancestors, or falls back to the first account's root when the view model is
 * not in the tree. Removed account sources are disposed.
 */
using System.Linq;
using OfficeSuite.Contacts.Core;
using OfficeSuite.Framework;
using OfficeSuite.Organizer.Common.Data;
using OfficeSuite.Organizer.Common.Interfaces;
using OfficeSuite.Organizer.Core;
using OfficeSuite.Organizer.Wpf.Controls.TreeView;
using System;
using MiraLor.LockedFeatures;
using OfficeSuite.Organizer.Wpf.Models;

namespace OfficeSuite.Contacts.Wpf.Controls.TreeView
{
    public class ContactsTreeViewDataSource : TreeViewDataSource<IContactsAccount>
    {
        /// <summary>
        /// The lambda only adapts the contacts factory to the base class's factory type.
        /// </summary>
        public ContactsTreeViewDataSource(
             ILogger logger,
             IApplication application,
             Func<IAccount, ContactsAccountItemsDataSource> accountDataSourceFactory,
             IObserver<TreeEventArgs> treeObserver,
             IUserManager userManager,
            ILockedFeatureDialogService lockedFeaturesDialogService) : base(logger,
                                                                            application,
                                                                            account => accountDataSourceFactory(account),
                                                                            treeObserver,
                                                                            userManager,
                                                                            lockedFeaturesDialogService)
        {
        }

        /// <summary>
        /// Only contacts data sources are disposed; other kinds are left as they are.
        /// </summary>
        protected override void DataSourceRemoved(AccountItemsDataSource dataSource)
        {
            if (dataSource is ContactsAccountItemsDataSource contactsDataSource)
            {
                contactsDataSource.Dispose();
            }
        }

        public bool IsReplacingNode(OfficeSuite.Organizer.Common.Data.Account account)
        {
            bool isReplacingNode = false;
            // False when no data source matches the account or the match is not a contacts data
            // source.
            if (accountDataSources.FirstOrDefault(ds => ds.Account?.Account == account) is ContactsAccountItemsDataSource acDataSource)
            {
                isReplacingNode = acDataSource.NodeReplacing;
            }
            return isReplacingNode;
        }

        protected override void OnSelectedItemChanged()
        {
            // Keeps bindings on the typed selection in step with the base selection.
            RaisePropertyChanged(nameof(SelectedContactsAccountItemViewModel));
        }

		public ContactsAccountItemViewModel SelectedContactsAccountItemViewModel
		{
			get => SelectedItem?.Model as ContactsAccountItemViewModel;
			set
			{
				// Assigning the current value does nothing, so no expansion or reselection
				// happens.
				if (SelectedContactsAccountItemViewModel != value)
				{
					if (value != null)
					{
						var treeNode = FindNode(value);
						if (treeNode != null)
						{
							var parentNode = treeNode.Parent;
							// Every ancestor is expanded so that the selected node is visible.
							while (parentNode != null)
							{
								parentNode.IsExpanded = true;
								parentNode = parentNode.Parent;
							}
							SelectedItem = treeNode;
						}
						else
						{
							//default to the first account
							ContactsAccountItemsDataSource firstAccountNode = accountDataSources.OfType<ContactsAccountItemsDataSource>().FirstOrDefault();
							if (firstAccountNode != null)
							{
								// The first account's root id is resolved through FindNode. If
								// there are no contacts accounts, the selection stays unchanged.
								ulong rootId = ((AccountItemNode)firstAccountNode.Root).ViewModel.Id;
								AccountItemNode firstAccountRoot = firstAccountNode.FindNode(rootId);
								SelectedItem = firstAccountRoot;
							}
						}
					}
					else
					{
						SelectedItem = null;
					}
				}
			}
		}
		public ContactsAccountItemViewModel GetFolder(Account account, ulong folderId)
		{
			ContactsAccountItemViewModel folder = null;
			ContactsAccountItemsDataSource dataSource = accountDataSources.OfType<ContactsAccountItemsDataSource>().FirstOrDefault(ds => ds.Account.Account == account);
			if (dataSource != null)
			{
				// Null when the account has no data source, the id is not found, or the node holds
				// another view model type.
				folder = dataSource.FindNode(folderId)?.ViewModel as ContactsAccountItemViewModel;   
			}
			return folder;
		}

		public ContactsFolderViewModel GetFirstCheckedFolder(Account account)
		{
			ContactsFolderViewModel folder = null;
			ContactsAccountItemsDataSource dataSource = accountDataSources.OfType<ContactsAccountItemsDataSource>().FirstOrDefault(ds => ds.Account.Account == account);
			if (dataSource != null)
			{
				// Checked nodes whose view model is not a folder are skipped, and the first
				// remaining one wins.
				folder = dataSource.GetCheckedNodes().Select(x => x.ViewModel).OfType<ContactsFolderViewModel>().FirstOrDefault();
			}
			return folder;
		}
		public ContactsAccountItemViewModel GetRoot(Account account)
		{
			ContactsAccountItemsDataSource dataSource = accountDataSources.OfType<ContactsAccountItemsDataSource>().FirstOrDefault(ds => ds.Account.Account == account);

			return (dataSource?.Root as AccountItemNode)?.ViewModel as ContactsAccountItemViewModel;
		}
	}
}
