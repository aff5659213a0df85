/*
 * Keeps a virtualized, sorted list of contacts and contact groups in step with the contacts
 * application. Each row is identified by a primary-key array built from the primary sort; GetId
 * takes its last element as a ListItemId carrying account, id and type, and every row sits at
 * level 2. Changes arrive from application create, update and delete events and from account
 * indexing events. These are gated by the tracked account folders, run through the base
 * FilterItemsAsync, and reported through the Raise* methods. The manager's own ItemCreated,
 * ItemUpdated, ItemDeleted and ItemDataUpdated handlers then apply them to the view, while
 * LoadData fetches row data lazily in per-account batches on the thread pool.
 */
using OfficeSuite.Contacts.Core;
using OfficeSuite.Contacts.Core.Enums;
using OfficeSuite.Contacts.Core.EventArguments;
using OfficeSuite.Contacts.Core.Services;
using OfficeSuite.Contacts.Storage.Entities;
using OfficeSuite.Contacts.Wpf.CollectionView;
using OfficeSuite.Contacts.Wpf.Services;
using OfficeSuite.Contacts.Wpf.ViewModels;
using OfficeSuite.Framework;
using OfficeSuite.Organizer.Common.Data;
using OfficeSuite.Organizer.Common.Interfaces;
using OfficeSuite.Organizer.Core;
using OfficeSuite.Organizer.Core.Data;
using OfficeSuite.Organizer.Core.Threading;
using OfficeSuite.Organizer.Wpf.Core;
using OfficeSuite.Organizer.Wpf.DataVirtualization;
using OfficeSuite.Organizer.Wpf.Interfaces;
using OfficeSuite.Organizer.Wpf.Services;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;

namespace OfficeSuite.Contacts.Wpf.DataVirtualization
{
    /// <summary>
    /// Rows are either ContactMinData or GroupMinData, and searches, filters, loads and id creation
    /// handle the two kinds separately. The subscriptions made in the constructor are removed only
    /// in Dispose, so the instance stays reachable from the application until it is disposed.
    /// </summary>
    public sealed class ContactsVirtualCollectionViewManager : VirtualCollectionViewManager<ContactAccountItem>
    {
        /// <summary>
        /// Used by ExecuteFilterAsync when the sequence being filtered is made of contacts.
        /// </summary>
        private readonly IQueryOptionsFilter<ContactMinData> contactsQueryOptionsFilter;
        /// <summary>
        /// Used by ExecuteFilterAsync when the sequence being filtered is made of groups.
        /// </summary>
        private readonly IQueryOptionsFilter<GroupMinData> groupsQueryOptionsFilter;
        private readonly ContactLightViewModelFactory contactLightViewModelFactory;
        private readonly GroupLightViewModelFactory groupLightViewModelFactory;
        private readonly IContactsQueryBuilder contactsQueryBuilder;
        private readonly IGroupsQueryBuilder groupsQueryBuilder;
        /// <summary>
        /// Turns an account's Contact entity plus an id into the ContactMinData that filters and
        /// sort keys are computed from.
        /// </summary>
        private readonly ContactMinDataFactory contactLightFactory;
        private readonly IContactsApplication contactsApplication;
        /// <summary>
        /// Account and folder pairs whose changes belong in this list. It is seeded from
        /// options.AccountFolders and changed by AddFolder and RemoveFolder, and the application
        /// event handlers ignore any event whose account and folder are not in it.
        /// </summary>
        private readonly List<AccountFolder> accountFolders = new List<AccountFolder>();

        public ContactsVirtualCollectionViewManager(ILogger logger,
            ContactLightViewModelFactory contactLightViewModelFactory,
            GroupLightViewModelFactory groupLightViewModelFactory,
            IContactsApplication application,
            IDispatcher dispatcher,
            IThreadPoolDispatcher threadPoolDispatcher,
            ListQueryOptions options,
            Sort primarySort,
            IContactsQueryBuilder contactsQueryBuilder,
            IGroupsQueryBuilder groupsQueryBuilder,
            IQueryOptionsFilter<ContactMinData> contactsQueryOptionsFilter,
            IQueryOptionsFilter<GroupMinData> groupsQueryOptionsFilter,
            ContactMinDataFactory contactLightFactory,
            DateTime today) : base(logger, dispatcher, threadPoolDispatcher, primarySort, null, options, today, false)
        {
            // Routes the change notifications into the view: creation adds a row, update moves or
            // adds it, deletion removes it, and data updates refresh a loaded row.
            ItemCreated += ListDataManager_ItemCreated;
            ItemUpdated += ListDataManager_ItemUpdated;
            ItemDeleted += ListDataManager_ItemDeleted;
            ItemDataUpdated += ListDataManager_ItemDataUpdated;

            this.contactLightViewModelFactory = contactLightViewModelFactory;
            this.groupLightViewModelFactory = groupLightViewModelFactory;
            this.contactsQueryBuilder = contactsQueryBuilder;
            this.groupsQueryBuilder = groupsQueryBuilder;
            this.contactsQueryOptionsFilter = contactsQueryOptionsFilter;
            this.groupsQueryOptionsFilter = groupsQueryOptionsFilter;
            this.contactLightFactory = contactLightFactory;
            this.contactsApplication = application;

            // Application-wide events are attached once here and detached in Dispose with the same
            // handlers.
            application.ContactDeleted += ContactsAccount_ContactDeleted;
            application.ContactCreated += ContactsAccount_ContactCreated;
            application.ContactUpdated += ContactsAccount_ContactUpdated;

            application.GroupDeleted += ContactsAccount_GroupDeleted;
            application.GroupCreated += ContactsAccount_GroupCreated;
            application.GroupUpdated += ContactsAccount_GroupUpdated;

            // Accounts that do not resolve to an IContactsAccount get no indexing subscription, so
            // their indexing never adds rows.
            foreach (var account in options.Accounts)
            {
                var contactsAccount = application.GetAccount<IContactsAccount>(account);
                if (contactsAccount != null)
                {
                    contactsAccount.ContactIndexed += ContactsAccount_ContactIndexed;
                }
            }

            // Copied into a list owned by this instance, so later AddFolder and RemoveFolder calls
            // change only this copy.
            this.accountFolders.AddRange(options.AccountFolders);
        }

        /// <summary>
        /// Raised after ListDataManager_ItemDataUpdated replaces the Data of a row that already had
        /// data loaded.
        /// </summary>
        public event EventHandler<VirtualItem>? ContactItemDataUpdated;

        /// <summary>
        /// Rows are located by level and by the id taken from the last primary key. A missing row
        /// is added without data, and LoadData fills it later. A found row gets new data only if it
        /// already had some; a row whose data is still null is left for LoadData.
        /// </summary>
        private void ListDataManager_ItemDataUpdated(object? sender, VirtualItemDataUpdated e)
        {
            var virtualItem = FindItem(e.Level, GetId(e.PrimaryKeys, null), e.PrimaryKeys, null);
            if (virtualItem == null)
            {
                Add(new VirtualItem(e.Level, GetId(e.PrimaryKeys, null), e.PrimaryKeys, null));
            }
            else if (virtualItem is not null && virtualItem?.Data != null)
            {
                virtualItem.Data = e.Data;
                ContactItemDataUpdated?.Invoke(this, virtualItem);
            }
        }

        protected override int DefaultItemLevel => 2;

        /// <summary>
        /// The row is added with no data; Data is set when LoadData runs for it.
        /// </summary>
        private void ListDataManager_ItemCreated(object? sender, (int level, IComparable[] primaryKeys, IComparable[]? allKeys, object? data) e)
        {
            Add(new VirtualItem(e.level, GetId(e.primaryKeys, null), e.primaryKeys, null));
        }

        /// <summary>
        /// The id is taken from the old keys so the existing row is found before it is moved to the
        /// position given by the new keys.
        /// </summary>
        private void ListDataManager_ItemUpdated(object? sender, VirtualItemUpdated e)
        {
            UpdateOrAddItem(e.Level, GetId(e.OldPrimaryKeys, null), e.OldPrimaryKeys, null, e.NewPrimaryKeys, null);
        }

        /// <summary>
        /// Only level, id and keys are needed to find the row to remove, so a bare VirtualItem is
        /// built for the lookup.
        /// </summary>
        private void ListDataManager_ItemDeleted(object? sender, (int level, IComparable[] primaryKeys, IComparable[]? allKeys) e)
        {
            Remove(new VirtualItem(e.level, GetId(e.primaryKeys, null), e.primaryKeys, null));
        }

        /// <summary>
        /// The primary-key array is expected to end with the row's ListItemId. With keys such as
        /// [sort value, ListItemId], the cast reads the second element, and a different last
        /// element makes the cast throw.
        /// </summary>
        protected override ListItemId GetId(IComparable[] comparables)
        {
            return (ListItemId)(comparables.Last());
        }

        /// <summary>
        /// Data loading for the view is handled entirely by LoadData.
        /// </summary>
        public override void LoadItemsData(IEnumerable<VirtualItem> items)
        {
            LoadData(items);
        }

        public override VirtualItem? FindParent(VirtualItem virtualItem)
        {
            return null; // no levels so parent item.
        }

        /// <summary>
        /// Detaches every handler attached in the constructor. The accounts are resolved again from
        /// options.Accounts, so the same accounts that got ContactIndexed handlers lose them here.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                ItemCreated -= ListDataManager_ItemCreated;
                ItemUpdated -= ListDataManager_ItemUpdated;
                ItemDeleted -= ListDataManager_ItemDeleted;
                ItemDataUpdated -= ListDataManager_ItemDataUpdated;

                contactsApplication.ContactDeleted -= ContactsAccount_ContactDeleted;
                contactsApplication.ContactCreated -= ContactsAccount_ContactCreated;
                contactsApplication.ContactUpdated -= ContactsAccount_ContactUpdated;

                contactsApplication.GroupDeleted -= ContactsAccount_GroupDeleted;
                contactsApplication.GroupCreated -= ContactsAccount_GroupCreated;
                contactsApplication.GroupUpdated -= ContactsAccount_GroupUpdated;

                foreach (var account in options.Accounts)
                {
                    var contactsAccount = contactsApplication.GetAccount<IContactsAccount>(account);

                    if (contactsAccount != null)
                    {
                        contactsAccount.ContactIndexed -= ContactsAccount_ContactIndexed;
                    }
                }

                // Base disposal runs after this class has stopped listening, so no handler here
                // fires on a disposed base.
                base.Dispose(disposing);
            }
        }

        /// <summary>
        /// The id is passed in separately from the Contact so callers can choose which id the
        /// ContactMinData carries; the update handler relies on this.
        /// </summary>
        private ContactMinData ConvertContact(Account account, Contact contact, ulong id)
        {
            return contactLightFactory.Create(account, contact, id);
        }

        /// <summary>
        /// Newly indexed contacts and groups are added to the list. Only Insert operations are
        /// used, split by item type, and their data is fetched from the sending account. As an
        /// async void handler it cannot return errors to the raiser, so every exception,
        /// cancellation included, is logged here.
        /// </summary>
        private async void ContactsAccount_ContactIndexed(object? sender, ContactIndexedEventArgs e)
        {
            try
            {
                if (sender is IContactsAccount contactsAccount)
                {
                    // Other operation types are ignored; updates and deletions come through the
                    // application events.
                    var insertOperations = e.IndexOperations
                        .Where(x => x.OperationType == OfficeSuite.Contacts.Core.Enums.IndexOperationType.Insert)
                        .ToList();

                    var contactInsertOperations = insertOperations.Where(x => x.ItemType == OperationQueueItemType.Contact).ToList();
                    var groupInsertOperations = insertOperations.Where(x => x.ItemType == OperationQueueItemType.Group).ToList();

                    if (contactInsertOperations.Count > 0)
                    {
                        var contactIds = contactInsertOperations.Select(x => (ulong)x.EntityId);
                        // GetContactsData returns a dictionary keyed by ListItemId; only its
                        // values are needed to build creation notifications.
                        var contacts = contactsAccount.Contacts.GetContactsData(contactIds).Values.ToList();
                        
                        await HandleContactsCreated(contactsAccount.Account, contacts);
                    }

                    if (groupInsertOperations.Count > 0)
                    {
                        var groupIds = groupInsertOperations.Select(x => (ulong)x.EntityId);
                        var groups = contactsAccount.Groups.GetGroupsData(groupIds).Values.ToList();

                        // Groups are handled after contacts, so for a mixed batch the contact rows
                        // are reported first.
                        await HandleGroupsCreated(contactsAccount.Account, groups);
                    }
                }
            }
            catch (Exception ex)
            {
                logger.LogError(ex);
            }
        }

        /// <summary>
        /// Adds a single created contact when its account and folder are tracked. Cancellation is
        /// swallowed without logging, and any other exception is logged because an async void
        /// method has no caller to catch it.
        /// </summary>
        private async void ContactsAccount_ContactCreated(object? sender, ContactCreatedEventArgs e)
        {
            try
            {
                if (this.accountFolders.Any(x => x.Account == e.Account && x.FolderId == e.FolderId))
                {
                    // The contact is converted with e.ContactId so the sort keys end with the id
                    // the row will be found by.
                    var contact = ConvertContact(e.Account, e.Contact, e.ContactId);
                    await HandleContactsCreated(e.Account, new List<ContactMinData> { contact });
                }
            }
            catch (OperationCanceledException) 
            {
            }
            catch (Exception ex)
            {
                logger.LogError(ex);
            }
        }

        /// <summary>
        /// Same gating and error handling as ContactsAccount_ContactCreated; the event already
        /// carries a GroupMinData, so no conversion is needed.
        /// </summary>
        private async void ContactsAccount_GroupCreated(object? sender, GroupCreatedEventArgs e)
        {
            try
            {
                if (this.accountFolders.Any(x => x.Account == e.Account && x.FolderId == e.FolderId))
                {
                    await HandleGroupsCreated(e.Account, new List<GroupMinData> { e.Group });
                }
            }
            catch (OperationCanceledException) 
            {
            }
            catch (Exception ex)
            {
                logger.LogError(ex);
            }
        }

        /// <summary>
        /// Both versions of the contact are reported so the row can be moved from its old sort
        /// position to its new one, or removed if it no longer passes the filter.
        /// </summary>
        private async void ContactsAccount_ContactUpdated(object? sender, ContactUpdatedEventArgs e)
        {
            try
            {
                if (this.accountFolders.Any(x => x.Account == e.Account && x.FolderId == e.FolderId))
                {
                    // Both versions use e.OriginalContact.Id, which keeps their ids equal so
                    // HandleContactsUpdated can pair them by Id.
                    var originalContact = ConvertContact(e.Account, e.OriginalContact, e.OriginalContact.Id);
                    var updatedContact = ConvertContact(e.Account, e.Contact, e.OriginalContact.Id);

                    await HandleContactsUpdated(e.Account, new List<ContactMinData> { originalContact }, new List<ContactMinData> { updatedContact });
                }
            }
            catch (OperationCanceledException) 
            {
            }
            catch (Exception ex)
            {
                logger.LogError(ex);
            }
        }

        /// <summary>
        /// Same gating and error handling as the contact update handler; the original and updated
        /// groups are passed as given by the event.
        /// </summary>
        private async void ContactsAccount_GroupUpdated(object? sender, GroupUpdatedEventArgs e)
        {
            try
            {
                if (this.accountFolders.Any(x => x.Account == e.Account && x.FolderId == e.FolderId))
                {
                    await HandleGroupsUpdated(e.Account, new List<GroupMinData> { e.OriginalGroup }, new List<GroupMinData> { e.Group });
                }
            }
            catch (OperationCanceledException) 
            {
            }
            catch (Exception ex)
            {
                logger.LogError(ex);
            }
        }

        /// <summary>
        /// Deletion runs synchronously with no filter step, since a row that never passed the
        /// filter is simply not found when removed.
        /// </summary>
        private void ContactsAccount_ContactDeleted(object? sender, ContactDeletedEventArgs e)
        {
            try
            {
                if (this.accountFolders.Any(x => x.Account == e.Account && x.FolderId == e.FolderId))
                {
                    var contact = ConvertContact(e.Account, e.Contact, e.ContactId);
                    // Keys are computed from the contact as it was when deleted, so they match the
                    // row's current position.
                    HandleContactsDeleted(new List<ContactMinData> { contact });
                }
            }
            catch (OperationCanceledException) 
            {
            }
            catch (Exception ex)
            {
                logger.LogError(ex);
            }
        }

        /// <summary>
        /// Same as ContactsAccount_ContactDeleted but for groups, which already come as
        /// GroupMinData.
        /// </summary>
        private void ContactsAccount_GroupDeleted(object? sender, GroupDeletedEventArgs e)
        {
            try
            {
                if (this.accountFolders.Any(x => x.Account == e.Account && x.FolderId == e.FolderId))
                {
                    HandleGroupsDeleted(new List<GroupMinData> { e.Group });
                }
            }
            catch (OperationCanceledException) 
            {
            }
            catch (Exception ex)
            {
                logger.LogError(ex);
            }
        }

        /// <summary>
        /// Only contacts that pass the current query options become rows; each gets its keys from
        /// the primary sort and is reported at level 2 with no data, which LoadData supplies later.
        /// </summary>
        private async Task HandleContactsCreated(Account account, IEnumerable<ContactMinData> contacts)
        {
            // The true argument is passed through unchanged to the base filter.
            var itemsFiltered = await FilterItemsAsync(account, contacts, true);

            foreach (var item in itemsFiltered)
            {
                var primaryKeys = ListDataManagerHelper.GetComparables(this.PrimarySort.SortProperties, item);

                RaiseItemCreated(this, (2, primaryKeys, null, null));
            }
        }

        /// <summary>
        /// Same flow as HandleContactsCreated, applied to groups.
        /// </summary>
        private async Task HandleGroupsCreated(Account account, IEnumerable<GroupMinData> groups)
        {
            var itemsFiltered = await FilterItemsAsync(account, groups, true);

            foreach (var item in itemsFiltered)
            {
                var primaryKeys = ListDataManagerHelper.GetComparables(this.PrimarySort.SortProperties, item);

                RaiseItemCreated(this, (2, primaryKeys, null, null));
            }
        }

        /// <summary>
        /// An update can move a row, add a row or remove one. The updated versions are filtered
        /// first; originals with no surviving match are removed under their old keys; the rest are
        /// reported with old and new keys and a fresh view model.
        /// </summary>
        private async Task HandleContactsUpdated(Account account, IEnumerable<ContactMinData> originalContacts, IEnumerable<ContactMinData> updatedContacts)
        {
            var filteredContacts = await FilterItemsAsync(account, updatedContacts, true);
            // For example, if a contact is edited so it no longer matches the search, it is absent
            // from filteredContacts, so its original is removed from the list.
            var deletedContacts = originalContacts.Where(x => !filteredContacts.Any(y => x.Id == y.Id)).ToList();
            HandleContactsDeleted(deletedContacts);

            foreach (var filteredContact in filteredContacts)
            {
                // First expects an original with the same Id; ContactsAccount_ContactUpdated gives
                // both versions the same id, so the pair is always found there.
                var originalContact = originalContacts.Where(a => a.Id == filteredContact.Id).First();
                // When a sort property changes, such as a renamed contact under a name sort, the
                // old and new key arrays differ while their trailing id stays the same.
                var oldPrimaryKeys = ListDataManagerHelper.GetComparables(this.PrimarySort.SortProperties, originalContact);
                var newPrimaryKeys = ListDataManagerHelper.GetComparables(this.PrimarySort.SortProperties, filteredContact);

                // The view model is built from the updated data so the row shows the new values
                // without waiting for LoadData.
                var data = contactLightViewModelFactory.Create((ContactMinData)filteredContact);
                
                RaiseItemUpdated(2, newPrimaryKeys, oldPrimaryKeys, null, null, data, true);
            }
        }

        /// <summary>
        /// Same flow as HandleContactsUpdated, applied to groups; pairing uses the group Id in the
        /// same way.
        /// </summary>
        private async Task HandleGroupsUpdated(Account account, IEnumerable<GroupMinData> originalGroups, IEnumerable<GroupMinData> updatedGroups)
        {
            var filteredGroups = await FilterItemsAsync(account, updatedGroups, true);
            var deletedGroups = originalGroups.Where(x => !filteredGroups.Any(y => x.Id == y.Id)).ToList();
            HandleGroupsDeleted(deletedGroups);

            foreach (var filteredGroup in filteredGroups)
            {
                var originalGroup = originalGroups.Where(a => a.Id == filteredGroup.Id).First();
                var oldPrimaryKeys = ListDataManagerHelper.GetComparables(this.PrimarySort.SortProperties, originalGroup);
                var newPrimaryKeys = ListDataManagerHelper.GetComparables(this.PrimarySort.SortProperties, filteredGroup);

                var data = groupLightViewModelFactory.Create((GroupMinData)filteredGroup);

                RaiseItemUpdated(2, newPrimaryKeys, oldPrimaryKeys, null, null, data, true);
            }
        }

        /// <summary>
        /// Each contact's sort keys are recomputed to locate its row, and a level 2 deletion is
        /// reported.
        /// </summary>
        private void HandleContactsDeleted(IEnumerable<ContactMinData> appointments)
        {
            foreach (var item in appointments)
            {
                var primaryKeys = ListDataManagerHelper.GetComparables(this.PrimarySort.SortProperties, item);

                RaiseItemDeleted(this, (2, primaryKeys, null));
            }
        }

        /// <summary>
        /// Same as HandleContactsDeleted, applied to groups.
        /// </summary>
        private void HandleGroupsDeleted(IEnumerable<GroupMinData> groups)
        {
            foreach (var item in groups)
            {
                var primaryKeys = ListDataManagerHelper.GetComparables(this.PrimarySort.SortProperties, item);

                RaiseItemDeleted(this, (2, primaryKeys, null));
            }
        }

        /// <summary>
        /// Dispatches on the runtime type of the sequence. Thanks to IEnumerable covariance a
        /// sequence of ContactMinData or GroupMinData can be recognised even when passed as
        /// ContactAccountItem. A sequence whose element type is ContactAccountItem itself matches
        /// neither check.
        /// </summary>
        protected override IEnumerable<ContactAccountItem> ExecuteFilterAsync(IEnumerable<ContactAccountItem> entities, QueryOptions queryOptions, bool includeFilterColumns)
        {
            if (entities is IEnumerable<ContactMinData> contactMinDataEnumerable)
            {
                return this.contactsQueryOptionsFilter.Filter(contactMinDataEnumerable, queryOptions, includeFilterColumns);
            }

            if (entities is IEnumerable<GroupMinData> groupMinDataEnumerable)
            {
                return this.groupsQueryOptionsFilter.Filter(groupMinDataEnumerable, queryOptions, includeFilterColumns);
            }

            // Anything that is neither a contact nor a group sequence ends here with an exception.
            throw new NotImplementedException($"The type {entities.GetType()} is not supported yet.");
        }

        /// <summary>
        /// Returns null when the account is not a contacts account.
        /// </summary>
        protected override IAccount GetAccount(Account account)
        {
            return this.contactsApplication.GetAccount<IContactsAccount>(account);
        }

        /// <summary>
        /// The type code distinguishes contact and group ids that share an account and numeric id.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        private ListItemId CreateAccountItem(Account account, ulong id, int type)
        {
            return new ListItemId(account, (int)id, type);
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        protected override ListItemId CreateAccountItem(Account account, ContactAccountItem entity)
        {
            // Contacts get type 0 and any other entity type gets 1.
            return CreateAccountItem(account, entity.Id, entity is ContactMinData ? 0 : 1);
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        private ListItemId CreateContactListItemId(Account account, ulong id)
        {
            return CreateAccountItem(account, id, 0);
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        private ListItemId CreateGroupListItemId(Account account, ulong id)
        {
            return CreateAccountItem(account, id, 1);
        }

        /// <summary>
        /// Contacts are searched with the first configured search query, or an empty query if there
        /// is none. Groups are searched only when a second query exists, and the two id sets are
        /// merged.
        /// </summary>
        protected override async Task<IEnumerable<ListItemId>> GetItemIdsMatchingSearchAsync(IAccount account, ListQueryOptions listQueryOptions)
        {
            var contactsSearchQuery = this.options.SearchQueries.FirstOrDefault()?.SqlQuery ?? string.Empty;
            // CreateContactListItemId tags each found id with the contact type, so LoadData can
            // later tell contacts from groups.
            var listItemIds = await account.Search.SearchAsync(new(listQueryOptions.SearchText, contactsSearchQuery, this.options.Parameters), listQueryOptions.SearchLogicalOperator, CreateContactListItemId);

            if (this.options.SearchQueries.Count > 1)
            {
                var groupsSearchQuery = this.options.SearchQueries[1]?.SqlQuery ?? string.Empty;
                var groupListItemIds = await account.Search.SearchAsync(new(listQueryOptions.SearchText, groupsSearchQuery, this.options.Parameters), listQueryOptions.SearchLogicalOperator, CreateGroupListItemId);

                // Union drops ids present in both results; contact and group ids differ by type,
                // so none are lost.
                listItemIds = listItemIds.Union(groupListItemIds);
            }

            return listItemIds;
        }

        /// <summary>
        /// The same index rule applies: group-typed ids are checked only when SearchQueries[1]
        /// exists. The ids are split by Type so that each half is checked with its own query and id
        /// factory.
        /// </summary>
        protected override IEnumerable<ListItemId> SatisfiesSearch(IAccount account, IReadOnlyList<ListItemId> itemIds, ListQueryOptions options)
        {
            // Contact ids are always checked, while group ids are dropped when there is no second
            // query; an empty input gives an empty result.
            List<ListItemId> result = [];

            if (itemIds.Any(x => x.Type == (int)ContactListItemIdType.Contact))
            {
                var contactsSearchQuery = options.SearchQueries.FirstOrDefault()?.SqlQuery ?? string.Empty;
                result.AddRange(account.Search.SatisfiesSearch(
                    itemIds.Where(x => x.Type == (int)ContactListItemIdType.Contact).ToList(),
                    new(
                        options.SearchText,
                        contactsSearchQuery,
                        options.Parameters
                    ),
                    options.SearchLogicalOperator,
                    CreateContactListItemId));
            }

            if (itemIds.Any(x => x.Type == (int)ContactListItemIdType.Group) && options.SearchQueries.Count > 1)
            {
                var groupsSearchQuery = options.SearchQueries[1]?.SqlQuery ?? string.Empty;
                result.AddRange(account.Search.SatisfiesSearch(
                    itemIds.Where(x => x.Type == (int)ContactListItemIdType.Group).ToList(),
                    new(
                        options.SearchText,
                        groupsSearchQuery,
                        options.Parameters),
                        options.SearchLogicalOperator,
                        CreateGroupListItemId));
            }

            return result;
        }

        /// <summary>
        /// Returns the primary-key arrays of every contact and group in the account that matches
        /// the query options, each ordered by the primary sort's properties. The caller turns each
        /// array into a row notification.
        /// </summary>
        protected override List<IComparable[]> LoadItems(IAccount account, QueryOptions queryOptions)
        {
            // Contacts and groups need separate where clauses because they are queried through
            // different builders and tables.
            var contactsWhereClause = contactsQueryBuilder.BuildWhere(queryOptions, true);
            var contactValues = (account as IContactsAccount).Contacts.GetContacts(this.PrimarySort.SortProperties, contactsWhereClause);
            var groupsWhereClause = groupsQueryBuilder.BuildWhere(queryOptions, true);
            var groupValues = (account as IContactsAccount).Groups.GetGroups(this.PrimarySort.SortProperties, groupsWhereClause);

            // The result holds the contact keys followed by the group keys; the view places them
            // by key order, not list order.
            return contactValues.Union(groupValues).ToList();
        }

        /// <summary>
        /// The folders are registered first, so later application events for them pass the folder
        /// check. Every current item matching queryOptions is then reported as created. Nothing
        /// happens, not even registration, if the account is not a contacts account.
        /// </summary>
        public void AddFolder(Account account, QueryOptions queryOptions)
        {
            var contactsAccount = this.contactsApplication.GetAccount<IContactsAccount>(account);

            if (contactsAccount != null)
            {
                foreach (var folderId in queryOptions.FolderIds)
                {
                    this.accountFolders.Add(new AccountFolder(account, folderId));
                }

                // queryOptions both names the folders and selects the items, so its filters decide
                // which existing items appear.
                var values = LoadItems(contactsAccount, queryOptions);
                
                foreach (var primaryKeys in values)
                {
                    RaiseItemCreated(this, (2, primaryKeys, null, null));
                }
            }
        }

        /// <summary>
        /// Mirrors AddFolder: the folder entries are unregistered, then the same query is run and
        /// every result is reported as deleted. The options should select the same items as when
        /// the folder was added, or stale rows remain.
        /// </summary>
        public void RemoveFolder(Account account, QueryOptions queryOptions)
        {
            var contactsAccount = this.contactsApplication.GetAccount<IContactsAccount>(account);

            if (contactsAccount != null)
            {
                foreach (var folderId in queryOptions.FolderIds)
                {
                    // Only the first matching entry is removed for each folder id, so a pair added
                    // twice leaves one copy behind.
                    var accountFolder = this.accountFolders.FirstOrDefault(x => x.Account == account && x.FolderId == folderId);

                    if (accountFolder != default(AccountFolder))
                    {
                        accountFolders.Remove(accountFolder);
                    }
                }

                // Items are found by querying the store again, so the rows removed are those that
                // match now, not the ones added earlier.
                var values = LoadItems(contactsAccount, queryOptions);
                
                foreach (var primaryKeys in values)
                {
                    RaiseItemDeleted(this, (2, primaryKeys, null));
                }
            }
        }

        /// <summary>
        /// Fills Data for level 2 rows. Ids are grouped by account and split into contacts and
        /// groups, each non-empty set is fetched on the thread pool, and the calling thread waits
        /// for all fetches. Rows whose data is found get a light view model; the rest are removed
        /// through the dispatcher.
        /// </summary>
        public override void LoadData(IEnumerable<VirtualItem> items)
        {
            foreach (var group in items.GroupBy((VirtualItem item) => item.Level))
            {
                // Rows at other levels are skipped and keep whatever Data they had.
                if (group.Key != 2) continue;

                List<Task<Dictionary<ListItemId, ContactMinData>>> contactDataTasks = [];
                List<Task<Dictionary<ListItemId, GroupMinData>>> groupDataTasks = [];

                // For example, two contacts and a group from one account plus a contact from a
                // second account start three tasks: a contact task and a group task for the first,
                // and a contact task for the second.
                foreach (var accountGroup in group.GroupBy(g => g.ListItemId.Account))
                {
                    var contactIds = accountGroup.Where(a => a.ListItemId.Type == (int)ContactListItemIdType.Contact)
                                .Select(a => (ulong)a.ListItemId.Id).ToList();

                    var groupIds = accountGroup.Where(a => a.ListItemId.Type == (int)ContactListItemIdType.Group)
                                .Select(a => (ulong)a.ListItemId.Id).ToList();

                    if (contactIds.Count > 0)
                    {
                        // If the account can no longer be resolved, the task returns an empty
                        // dictionary, so every row of that account ends up removed below.
                        contactDataTasks.Add(Task.Run(() =>
                        {
                            var results = new Dictionary<ListItemId, ContactMinData>();
                            var contactsAccount = this.contactsApplication.GetAccount<IContactsAccount>(accountGroup.Key);

                            if (contactsAccount != null)
                            {
                                results = contactsAccount.Contacts.GetContactsData(contactIds);
                            }

                            return results;
                        }));
                    }

                    if (groupIds.Count > 0)
                    {
                        groupDataTasks.Add(Task.Run(() =>
                        {
                            var results = new Dictionary<ListItemId, GroupMinData>();
                            var contactsAccount = this.contactsApplication.GetAccount<IContactsAccount>(accountGroup.Key);

                            if (contactsAccount != null)
                            {
                                results = contactsAccount.Groups.GetGroupsData(groupIds);
                            }

                            return results;
                        }));
                    }
                }

                // Contact and group tasks are waited on together so both kinds load in parallel.
                List<Task> allTasks = [];
                allTasks.AddRange(contactDataTasks);
                allTasks.AddRange(groupDataTasks);

                // Blocks the calling thread until every fetch finishes; a failed fetch makes
                // WaitAll throw an AggregateException and no row in this level gets data.
                Task.WaitAll(allTasks.ToArray());

                // Results from all accounts are merged into one lookup; ListItemId includes the
                // account, so equal numeric ids from different accounts stay distinct.
                var contactDataResults = contactDataTasks.SelectMany(x => x.Result).ToDictionary(x => x.Key, x => x.Value);
                var groupDataResults = groupDataTasks.SelectMany(x => x.Result).ToDictionary(x => x.Key, x => x.Value);

                foreach (var item in group)
                {
                    // Each row is handled by its type code: contacts and groups use their own
                    // results and factories.
                    if (item.ListItemId.Type == (int)ContactListItemIdType.Contact)
                    {
                        if (contactDataResults.ContainsKey(item.ListItemId))
                        {
                            item.Data = this.contactLightViewModelFactory.Create(contactDataResults[item.ListItemId]);
                            OnAppointmentLoaded(item);
                        }
                        else
                        {
                            // A row whose data was not returned is removed through the dispatcher
                            // rather than inline.
                            dispatcher.InvokeAsync(() => RaiseItemDeleted(this, item));
                        }
                    }
                    else if (item.ListItemId.Type == (int)ContactListItemIdType.Group)
                    {
                        if (groupDataResults.ContainsKey(item.ListItemId))
                        {
                            item.Data = this.groupLightViewModelFactory.Create(groupDataResults[item.ListItemId]);
                            OnAppointmentLoaded(item);
                        }
                        else
                        {
                            dispatcher.InvokeAsync(() => RaiseItemDeleted(this, item));
                        }
                    }
                    else
                    {
                        // Rows of any other type stop loading for the rest of the batch.
                        throw new NotImplementedException($"ListItemId.Type {item.ListItemId.Type} is not implemented yet!");
                    }
                }
            }
        }

        /// <summary>
        /// Called after a row's Data is set; its body is empty.
        /// </summary>
        private void OnAppointmentLoaded(VirtualItem item)
        {
        }
    }
}
