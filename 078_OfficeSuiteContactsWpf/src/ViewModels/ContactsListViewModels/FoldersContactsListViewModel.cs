/*
 * Shows contacts from a changing set of folders. The virtual collection manager is created with an
 * empty folder scope, and folders are then added or removed one at a time through AddFolder and
 * RemoveFolder. Each of those builds single-folder query options and passes them to the most
 * recently created manager.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Prism.Commands;
using Prism.Events;

using OfficeSuite.Framework;
using OfficeSuite.Organizer.Configuration;
using OfficeSuite.Organizer.Core;
using OfficeSuite.Organizer.Core.Messages;

using OfficeSuite.Mail.QueryLanguage;
using OfficeSuite.Mail.QueryLanguage.Contacts;
using ContactsCore = OfficeSuite.Contacts.Core;
using OfficeSuite.Organizer.Wpf.Services;
using OfficeSuite.Contacts.Wpf.Core;
using OfficeSuite.Contacts.Wpf.Services;
using OfficeSuite.Organizer.Wpf.ViewModels;
using OfficeSuite.Organizer.Wpf.Core;
using OfficeSuite.Organizer.Wpf.CollectionView;
using OfficeSuite.Organizer.Wpf.DataVirtualization;
using OfficeSuite.Contacts.Wpf.DataVirtualization;
using OfficeSuite.Organizer.Common.Data;
using OfficeSuite.Organizer.Core.Data;
using OfficeSuite.Organizer.Core.Enums;
using OfficeSuite.Organizer.Wpf.Enums;

using Account = OfficeSuite.Organizer.Common.Data.Account;
using FilterOptions = OfficeSuite.Organizer.Wpf.FilterOptions;
using SpecialKeywords = OfficeSuite.Organizer.Core.Data.SpecialKeywords;

namespace OfficeSuite.Contacts.Wpf.ViewModels.ContactsListViewModels
{
	public class FoldersContactsListViewModel
		: ContactsListViewModelBase
	{
		private readonly Func<ContactLightViewModelFactory, ListQueryOptions, Sort, ContactsVirtualCollectionViewManager> virtualCollectionViewManagerFactory;
		private readonly ContactLightViewModelFactory contactViewModelFactory;
		/// <summary>
		/// Assigned by VirtualItemSourceFactory and dereferenced by AddFolder and RemoveFolder, so
		/// those two methods need the factory to have run first.
		/// </summary>
		private ContactsVirtualCollectionViewManager virtualCollectionViewManager;

		public FoldersContactsListViewModel(
			SortDirection sortDirection,
			SortType sortType,
			Func<ContactLightViewModelFactory, ListQueryOptions, Sort, ContactsVirtualCollectionViewManager> virtualCollectionViewManagerFactory,
			ContactLightViewModelFactory contactViewModelFactory,
			ContactsCore.IContactsApplication mailApplication,
			ILogger logger)
			: base(logger, mailApplication, sortDirection, sortType)
		{
			this.virtualCollectionViewManagerFactory = virtualCollectionViewManagerFactory;
			this.contactViewModelFactory = contactViewModelFactory;

			CreateItems(sortDirection, sortType);
		}

		#region Control initialization

		public override void InitializeCommands(IVirtualItemsProvider itemsProvider, VirtualItemSelection selection)
		{
			base.InitializeCommands(itemsProvider, selection);
		}

		public AccountFolder AccountFolder { get; }

		#endregion Control initialization

		#region Query language visitor
		/// <summary>
		/// A null folder yields an empty folder scope; otherwise the scope is that single account
		/// folder. Every other option is fixed: no search text, no queries, an empty keyword
		/// dictionary, the CurrentFolder search type and the And operator.
		/// </summary>
		private ListQueryOptions CreateListQueryOptions(ContactsFolder folder)
		{
			var accountFolders = new List<AccountFolder>();
			if (folder is not null)
			{
				accountFolders.Add(new AccountFolder(folder.Account, folder.FolderId));
			}
			var filterOptions = new FilterOptions(accountFolders, FilterColumns.None);
			var queryOptions = new ListQueryOptions(
				null, // account
				filterOptions.Columns,
				string.Empty, 
				Array.Empty<SearchQuery>(),  
				new Dictionary<Guid, SpecialKeywords>(), 
				SearchType.CurrentFolder,
				OfficeSuite.Organizer.Common.Enums.LogicalOperator.And,
				filterOptions.Accounts,
				filterOptions.AccountFolders);

			return queryOptions;
		}

		#endregion Query language visitor

		#region Virtualization

		/// <summary>
		/// Passes a null folder, so the new manager starts with no folders in scope; folders arrive
		/// later through AddFolder. Each call replaces the stored manager.
		/// </summary>
		public override IVirtualCollectionViewManager VirtualItemSourceFactory(SortDirection sortDirection, SortType sortType)
		{
			ListQueryOptions queryOptions = CreateListQueryOptions(folder: null);
			var sort = CreateSort(sortDirection, sortType);

			var virtualCollection = this.virtualCollectionViewManagerFactory.Invoke(this.contactViewModelFactory, queryOptions, sort);
			virtualCollectionViewManager = virtualCollection;
			return virtualCollection;
		}

		/// <summary>
		/// Turns that folder's scope into item query options for its account, with an empty item id
		/// list, and hands them to the manager. The folder must not be null, since folder.Account
		/// is read.
		/// </summary>
		public void AddFolder(ContactsFolder folder)
		{
			var queryOptions = CreateListQueryOptions(folder);
			var itemQueryOptions = QueryOptionsFactory.CreateQueryOptions(
				folder.Account, 
				queryOptions, 
				Enumerable.Empty<ListItemId>());
			virtualCollectionViewManager.AddFolder(folder.Account, itemQueryOptions);
		}

		/// <summary>
		/// Builds the query options exactly as AddFolder does and passes them to the manager's
		/// RemoveFolder for the folder's account.
		/// </summary>
		public void RemoveFolder(ContactsFolder folder)
		{
			var queryOptions = CreateListQueryOptions(folder);
			var itemQueryOptions = QueryOptionsFactory.CreateQueryOptions(
				folder.Account,
				queryOptions, 
				Enumerable.Empty<ListItemId>());
			virtualCollectionViewManager.RemoveFolder(folder.Account, itemQueryOptions);
		}

		#endregion Virtualization

		#region Dispose

		/// <summary>
		/// Adds nothing beyond the base disposal.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			base.Dispose(disposing);
		}

		#endregion Dispose
	}
}
