/*
 * Shows contacts matching a search folder. The constructor derives search and filter options from
 * the folder once, subscribes to folder events on each filtered contacts account, and then creates
 * the items. Query options combine a text search query with a contact group query over the same
 * search text. Folder moves, flag changes or deletions within the filtered folders request
 * invalidation, and Dispose removes the handlers for the same accounts.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Prism.Commands;
using Prism.Events;

using OfficeSuite.Framework;
using OfficeSuite.Organizer.Configuration;
using OfficeSuite.Organizer.Core;

using OfficeSuite.Mail.QueryLanguage;
using OfficeSuite.Mail.QueryLanguage.Contacts;
using ContactsCore = OfficeSuite.Contacts.Core;
using OfficeSuite.Organizer.Wpf.Core;
using OfficeSuite.Organizer.Wpf.Services;
using OfficeSuite.Organizer.Wpf.DataVirtualization;
using OfficeSuite.Organizer.Wpf.Enums;
using OfficeSuite.Contacts.Wpf.Core;
using OfficeSuite.Contacts.Wpf.Services;
using OfficeSuite.Contacts.Wpf.DataVirtualization;
using OfficeSuite.Organizer.Core.Data;
using OfficeSuite.Organizer.Common.Data;
using OfficeSuite.Organizer.Core.Messages;
using OfficeSuite.Organizer.Wpf.ViewModels;
using FilterOptions = OfficeSuite.Organizer.Wpf.FilterOptions;
using OfficeSuite.Organizer.Wpf.Data;

namespace OfficeSuite.Contacts.Wpf.ViewModels.ContactsListViewModels
{
	public class ContactsSearchResultsViewModel
		: ContactsListViewModelBase
	{
		private readonly SearchOptions searchOptions;
		/// <summary>
		/// Its Accounts list drives both the subscriptions made in the constructor and the
		/// unsubscriptions made in Dispose.
		/// </summary>
		FilterOptions filterOptions;

		private readonly Func<ContactLightViewModelFactory, ListQueryOptions, Sort, ContactsVirtualCollectionViewManager> virtualCollectionViewManagerFactory;
		private readonly SearchFolder searchFolder;
		private readonly ContactLightViewModelFactory appointmentViewModelFactory;

		public ContactsSearchResultsViewModel(
			ContactsCore.IContactsApplication application,
			OfficeSuite.Organizer.Configuration.IGlobalSettings settings,
			SortDirection sortDirection,
			SortType sortType,
			Func<ContactLightViewModelFactory, ListQueryOptions, Sort, ContactsVirtualCollectionViewManager> virtualCollectionViewManagerFactory,
			SearchFolder searchFolder,
			ContactLightViewModelFactory appointmentViewModelFactory,
			ILogger logger) : base(
				logger, 
				application, 
				sortDirection,
				sortType)
		{
			this.virtualCollectionViewManagerFactory = virtualCollectionViewManagerFactory;
			this.searchFolder = searchFolder;
			this.appointmentViewModelFactory = appointmentViewModelFactory;

			(searchOptions, filterOptions) = new SearchFilterBuilder(application)
				.BuildSearchAndFilterOptions<ContactsCore.IContactsAccount>(searchFolder);

			// CreateListQueryOptionsInternal calls Highlights.BuildSearchQuery, so Highlights must
			// exist before any query options are built.
			this.Highlights = new SearchFolderHighlights(logger, this.searchOptions);

			// Accounts that do not resolve to a contacts account are skipped and get no handlers.
			foreach (var account in filterOptions.Accounts)
			{
				var contactsAccount = application.GetAccount<ContactsCore.IContactsAccount>(account);
				if (contactsAccount is not null)
				{
					contactsAccount.FolderUpdated += ContactsAccount_FolderUpdated;
					contactsAccount.FoldersDeleted += ContactsAccount_FoldersDeleted;
				}
			}

			// Runs last, after the factory, search folder and search and filter options have all
			// been stored.
			CreateItems(sortDirection, sortType);
		}

		/// <summary>
		/// Builds two queries from the same search text: a text query built by Highlights with a
		/// SqlQueryVisitor, and a group query built by a SqlQueryContactGroupVisitor. SQL
		/// parameters come only from the first query. The account argument is null, and the scope
		/// comes from the filter's accounts and account folders.
		/// </summary>
		private ListQueryOptions CreateListQueryOptionsInternal()
		{
			var queries = new List<SearchQuery>();
			var searchQuery = Highlights.BuildSearchQuery(
				searchOptions.SearchText,
				new SqlQueryVisitor());

			queries.Add(searchQuery);

			var queryVisitor = new SqlQueryContactGroupVisitor();
			var searchResult = queryVisitor.Visit(searchOptions.SearchText);
			var groupQuery = new SearchQuery(searchResult.Query, searchResult.Metadata, searchResult.SearchQueryType);
			queries.Add(groupQuery);

			
			ListQueryOptions listQueryOptions = new ListQueryOptions(
				null,// account
				FilterColumns.None,
				searchOptions.SearchText,
				queries,
				GetSqlQueryParameters(searchQuery),
				searchFolder.SearchType,
				searchOptions.LogicalOperator,
				filterOptions.Accounts,
				filterOptions.AccountFolders);

			return listQueryOptions;
		}

		/// <summary>
		/// Rebuilds the query options on every call from the stored search and filter options.
		/// Sorting goes through CreateSort, so any sort type other than ContactName throws.
		/// </summary>
		public override IVirtualCollectionViewManager VirtualItemSourceFactory(SortDirection sortDirection, SortType sortType)
		{
			ListQueryOptions listQueryOptions = CreateListQueryOptionsInternal();
			var sort = CreateSort(sortDirection, sortType);

			var virtualCollectionViewManager = this.virtualCollectionViewManagerFactory.Invoke(this.appointmentViewModelFactory, listQueryOptions, sort);
			return virtualCollectionViewManager;
		}

		#region Control initialization

		public override void InitializeCommands(IVirtualItemsProvider itemsProvider, VirtualItemSelection selection)
		{
			base.InitializeCommands(itemsProvider, selection);
		}

		#endregion Control initialization

		#region Dispose

		/// <summary>
		/// Repeats the constructor's account lookup to detach both handlers, and does so before the
		/// base disposal runs.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			foreach (var account in filterOptions.Accounts)
			{
				var contactsAccount = application.GetAccount<ContactsCore.IContactsAccount>(account);
				if (contactsAccount is not null)
				{
					contactsAccount.FolderUpdated -= ContactsAccount_FolderUpdated;
					contactsAccount.FoldersDeleted -= ContactsAccount_FoldersDeleted;
				}
			}

			base.Dispose(disposing);
		}

		#endregion Dispose

		#region Account events
		/// <summary>
		/// Ignores every folder update except changes to FolderFlags or ParentFolderId. For those,
		/// it invalidates only when the folder's id and the sender's account match one of the
		/// filtered account folders.
		/// </summary>
		private void ContactsAccount_FolderUpdated(object sender, FolderUpdated<OfficeSuite.Organizer.Common.Interfaces.IFolder> e)
		{
			if (e.UpdatedProperties.Contains(nameof(OfficeSuite.Organizer.Common.Interfaces.IFolder.FolderFlags)) 
				|| e.UpdatedProperties.Contains(nameof(OfficeSuite.Organizer.Common.Interfaces.IFolder.ParentFolderId)))
			{
				var calendarAccount = sender as ContactsCore.IContactsAccount;

				if (filterOptions.AccountFolders
					.Any(accountFolder => accountFolder.Account == calendarAccount.Account && accountFolder.FolderId == e.Folder.Id))
				{
					RaiseInvalidationRequired();
				}
			}
		}

		/// <summary>
		/// Invalidates when any deleted folder's id, on the sender's account, matches a filtered
		/// account folder; a single match is enough.
		/// </summary>
		private void ContactsAccount_FoldersDeleted(object sender, FoldersDeleted<OfficeSuite.Organizer.Common.Interfaces.IFolder> e)
		{
			var calendarAccount = sender as ContactsCore.IContactsAccount;

			if (filterOptions.AccountFolders
				.Any(accountFolder => 
					accountFolder.Account == calendarAccount.Account 
					&& e.Folders.Any(f => f.Id == accountFolder.FolderId)))
			{
				RaiseInvalidationRequired();
			}
		}
		#endregion Account events
	}
}
