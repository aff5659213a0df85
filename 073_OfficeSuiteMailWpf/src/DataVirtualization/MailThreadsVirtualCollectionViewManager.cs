/*
 * Keeps a sorted, virtualized two-level mail list in step with the mail store: level-1 rows are
 * conversation threads and level-2 rows are the messages of expanded threads. Account events
 * (created, updated, indexed, rebuilt, merged, deleted) are first checked against the folder rules
 * and the list query. They are then applied to the loaded thread view models and re-raised as the
 * base manager's item events. The handlers for those item events update a thread-to-message-keys
 * map, then add, re-sort or remove thread and child rows, since a thread's sort keys are derived
 * from its messages' keys. LoadData fills row data by fetching summaries per account in parallel
 * and caching the resulting thread view models by thread id for child rows and later events. Most
 * entry points check that they run on the dispatcher thread.
 */
using System.Collections.Generic;
using System.Linq;
using OfficeSuite.Framework;
using QueryOptions = OfficeSuite.Organizer.Wpf.Core.QueryOptions;
using SearchServiceQuery = OfficeSuite.Organizer.Core.SearchServiceQuery;
using AccountFolder = OfficeSuite.Organizer.Core.AccountFolder;
using OfficeSuite.Mail.Common.Contracts;
using OfficeSuite.Mail.Common.Enums;
using OfficeSuite.Mail.Core;
using OfficeSuite.Mail.Core.EventArguments;
using OfficeSuite.Mail.Core.Messages;
using OfficeSuite.Mail.Core.Services;
using OfficeSuite.Mail.Storage.Entities;
using OfficeSuite.Mail.Wpf.Core;
using OfficeSuite.Mail.Wpf.ViewModels;
using OfficeSuite.Organizer.Common.Data;
using OfficeSuite.Organizer.Common.Enums;
using OfficeSuite.Organizer.Core;
using OfficeSuite.Organizer.Core.Data;
using OfficeSuite.Organizer.Wpf.DataVirtualization;
using OfficeSuite.Organizer.Wpf.Interfaces;
using OfficeSuite.Organizer.Core.Interfaces;
using OfficeSuite.Organizer.Wpf.Core;
using OfficeSuite.Organizer.Wpf.Services;
using System.Collections.Specialized;
using System.Runtime.CompilerServices;
using System;
using System.Threading.Tasks;
using QuareFen.Telemetry;
using OfficeSuite.Organizer.Common.Interfaces;

namespace OfficeSuite.Mail.Wpf.DataVirtualization
{
    /// <summary>
    /// Class <c>MailThreadsVirtualCollectionViewManager</c> represents a <c>VirtualCollectionViewManager</c> for <c>MailThreadListItemViewModel</c> as level 1 items
    /// and <c>MailMessageListItemViewModel</c> as level 2 items.
    /// </summary>
    public sealed class MailThreadsVirtualCollectionViewManager : ThreadedVirtualCollectionViewManager<IMailMessageSummaryLight>, IMailMessageSource, IThreadedVirtualItemsSource
    {
        /// <summary>
        /// Shared by every instance; only used to drop duplicate keys when merging summaries
        /// fetched for thread rows and message rows.
        /// </summary>
        private static MailThreadsVirtualCollectionViewManager.SummaryLightEqualityComparer
            summaryLightEqualityComparer = new();

        /// <summary>
        /// For each thread row in the view, the sort keys of its member messages; a thread's own
        /// sort keys are rebuilt from these, and lookups by message id find the owning thread row.
        /// </summary>
        private MailSummaryToThreadMap mailSummaryToThreadMap;
        private readonly TitleDisplayMode titleDisplayMode;
        private readonly ITelemetry telemetry;
        /// <summary>
        /// Folder rules computed once from the query options; decide whether a message may count as
        /// part of a thread at all.
        /// </summary>
        private readonly ThreadFolderFilters threadFolderFilters;
        private MailThreadListItemViewModelFactory mailThreadViewModelFactory;
        private MailMessageListItemViewModelFactory mailMessageViewModelFactory;
        private readonly IQueryBuilder queryBuilder;
        private readonly IQueryOptionsFilter<IMailMessageSummaryLight> queryOptionsFilter;
        private readonly IMailApplication application;
        /// <summary>
        /// Only non-null accounts are stored, so an account that is not found is looked up again on
        /// each later call.
        /// </summary>
        private Dictionary<Account, IMailAccount> mailAccountsCache;
        /// <summary>
        /// Thread view models built by LoadData, keyed by thread id; child rows take their data
        /// from here and account events edit these view models in place.
        /// </summary>
        private Dictionary<ListItemId, MailThreadListItemViewModel> loadedThreadsMap;

        /// <summary>
        /// Setup only wires state and subscriptions; rows appear later through the base manager's
        /// loading and the item events handled below.
        /// </summary>
        public MailThreadsVirtualCollectionViewManager(ILogger logger, IMailApplication application, IDispatcher dispatcher, TitleDisplayMode titleDisplayMode, Organizer.Core.Threading.IThreadPoolDispatcher threadPoolDispatcher, ListQueryOptions options, Sort primarySort, Sort secondarySort, IQueryBuilder queryBuilder, IQueryOptionsFilter<IMailMessageSummaryLight> queryOptionsFilter, DateTime today, ITelemetry telemetry)
            : base(logger, application, dispatcher, threadPoolDispatcher, primarySort, secondarySort, options, today)
        {
            this.titleDisplayMode = titleDisplayMode;
            this.queryBuilder = queryBuilder;
            this.queryOptionsFilter = queryOptionsFilter;
            this.telemetry = telemetry;
            this.application = application;
            // One comparer serves both the thread map, which orders a thread's messages, and the
            // thread view models, so both use the primary sort.
            var messageComparer = new ComparablesComparer(primarySort.SortProperties);
            // The map identifies messages through GetId, which reads the ListItemId stored as the
            // last sort key.
            mailSummaryToThreadMap = new MailSummaryToThreadMap(messageComparer, GetId);
            threadFolderFilters = new ThreadFolderFilters(application, options);
            mailMessageViewModelFactory = new MailMessageListItemViewModelFactory(logger, application, titleDisplayMode);
            mailThreadViewModelFactory = new MailThreadListItemViewModelFactory(logger, application, titleDisplayMode,
                new MailMessageComparer<MailMessageListItemViewModel>(primarySort, messageComparer, dispatcher));
            mailAccountsCache = new Dictionary<Account, IMailAccount>();
            loadedThreadsMap = new Dictionary<ListItemId, MailThreadListItemViewModel>();

            // These are the base manager's own events; the Raise calls further down feed them, so
            // account events reach the rows through these handlers.
            ItemCreated += MailMessagesListManager_ItemCreated;
            ItemDeleted += MailMessagesListManager_ItemDeleted;
            ItemsDeleted += MailMessagesListManager_ItemsDeleted;
            ItemUpdated += MailMessagesListManager_ItemUpdated;
            ItemDataUpdated += ListDataManager_ItemDataUpdated;
            application.MessageFlagsChanged += Application_MessageFlagsChanged;
            // As in the messages view, Dispose unsubscribes from the same accounts.
            foreach (Account account in options.Accounts)
            {
                IMailAccount mailAccount = application.GetAccount<IMailAccount>(account);
                if (mailAccount != null)
                {
                    mailAccount.MailMessagesCreated += MailAccount_MailMessagesCreated;
                    mailAccount.MailMessagesUpdated += MailAccount_MailMessagesUpdated;
                    mailAccount.MailMessagesIndexed += MailAccount_MailMessagesIndexed;
                    mailAccount.MailMessagesRebuilt += MailAccount_MailMessagesRebuilt;
                    mailAccount.ThreadsMerged += MailAccount_ThreadsMerged;
                    mailAccount.ThreadMessageDeleted += MailAccount_ThreadMessageDeleted;
                }
            }
        }

        /// <summary>
        /// Unsubscribes the same handlers the constructor attached, then lets the base release its
        /// own resources.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                ItemCreated -= MailMessagesListManager_ItemCreated;
                ItemDeleted -= MailMessagesListManager_ItemDeleted;
                ItemsDeleted -= MailMessagesListManager_ItemsDeleted;
                ItemUpdated -= MailMessagesListManager_ItemUpdated;
                ItemDataUpdated -= ListDataManager_ItemDataUpdated;
                application.MessageFlagsChanged -= Application_MessageFlagsChanged;
                foreach (Account account in options.Accounts)
                {
                    IMailAccount mailAccount = application.GetAccount<IMailAccount>(account);
                    if (mailAccount != null)
                    {
                        mailAccount.MailMessagesCreated -= MailAccount_MailMessagesCreated;
                        mailAccount.MailMessagesUpdated -= MailAccount_MailMessagesUpdated;
                        mailAccount.MailMessagesIndexed -= MailAccount_MailMessagesIndexed;
                        mailAccount.MailMessagesRebuilt -= MailAccount_MailMessagesRebuilt;
                        mailAccount.ThreadsMerged -= MailAccount_ThreadsMerged;
                        mailAccount.ThreadMessageDeleted -= MailAccount_ThreadMessageDeleted;
                    }
                }
            }

            base.Dispose(disposing);
        }

        /// <inheritdoc/>
        protected override void OnInitialized()
        {
            // Subscribed once the view exists, so child positions can be recomputed whenever the
            // view inserts or removes a message row.
            View.CollectionChanged += View_CollectionChanged;
        }

        /// <summary>
        /// Derives a thread row's sort keys from its id and the sort keys of its messages using the
        /// primary sort properties.
        /// </summary>
        private IComparable[] CreateThreadComparablesFromThreadMessages(ListItemId threadAccountItem, IReadOnlyList<IComparable[]> messages)
        {
            return ThreadHelper.CreateThreadComparables(threadAccountItem, PrimarySort.SortProperties, messages);
        }

        /// <summary>
        /// A new thread row has level 1, carries keys derived from its messages and has no
        /// secondary keys.
        /// </summary>
        private VirtualItem CreateNewThread(ListItemId threadAccountItem, List<IComparable[]> messagePrimaryKeys)
        {
            var comparables = CreateThreadComparablesFromThreadMessages(threadAccountItem, messagePrimaryKeys);
            return new VirtualItem(level: 1, uniqueId: threadAccountItem, primaryKeys: comparables, secondaryKeys: null);
        }

        /// <summary>
        /// Recomputes the Position (middle or last child) of message rows next to an inserted or
        /// removed message row so tree connectors stay right; only the first item of each change is
        /// inspected.
        /// </summary>
        private void View_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.Action == NotifyCollectionChangedAction.Remove)
            {
                if (((VirtualItem)e.OldItems[0]).Level == 2)
                {
                    IList<VirtualItem> virtualItems = (IList<VirtualItem>)sender;
                    // After removal at the end the old index is past the list, so the new last row
                    // is rechecked. Example: [T1, m1, m2] minus m2 leaves count 2 at index 2, so
                    // index 1 (m1) becomes LastChild.
                    if (virtualItems.Count <= e.OldStartingIndex)
                    {
                        UpdateVirtualItemPositionOnRemove(virtualItems.Count - 1, virtualItems);
                    }
                    else if (e.OldStartingIndex > 0)
                    {
                        // Removal in the middle rechecks the row above, which may now be last, and
                        // the row that moved into the gap. Example: [T1, m1, m2, T2] minus m2
                        // gives index 1 (m1) LastChild; index 2 is T2, level 1, and is skipped.
                        UpdateVirtualItemPositionOnRemove(e.OldStartingIndex - 1, virtualItems);
                        UpdateVirtualItemPositionOnRemove(e.OldStartingIndex, virtualItems);
                    }
                }
            }
            else if (e.Action == NotifyCollectionChangedAction.Add)
            {
                VirtualItem virtualItem = (VirtualItem)e.NewItems[0];
                if (virtualItem.Level == 2)
                {
                    IList<VirtualItem> virtualItems = (IList<VirtualItem>)sender;
                    int newStartingIndex = e.NewStartingIndex;
                    // A negative index means the view did not report a position, so nothing is
                    // recomputed.
                    if (newStartingIndex >= 0)
                    {
                        UpdateVirtualItemPosition(newStartingIndex, virtualItems);
                        // Only one neighbour is updated: the sibling above if there is one,
                        // otherwise the sibling below. Example: appending m3 to [T1, m1, m2] sets
                        // m3 LastChild and m2 MiddleChild.
                        if (newStartingIndex > 0 && virtualItems[newStartingIndex - 1].Level == virtualItem.Level)
                        {
                            UpdateVirtualItemPosition(newStartingIndex - 1, virtualItems);
                        }
                        else if (newStartingIndex < virtualItems.Count - 1 && virtualItems[newStartingIndex + 1].Level == virtualItem.Level)
                        {
                            UpdateVirtualItemPosition(newStartingIndex + 1, virtualItems);
                        }
                    }
                }
            }
        }

        private void UpdateVirtualItemPositionOnRemove(int index, IList<VirtualItem> list)
        {
            // Guards against an empty list, an index past the end and thread rows, which have no
            // child position.
            if (list.Count > 0 && index < list.Count && list[index].Level == 2)
            {
                UpdateVirtualItemPosition(index, list);
            }
        }

        private void UpdateVirtualItemPosition(int index, IList<VirtualItem> list)
        {
            var virtualItemToUpdate = list[index];
            // A message row is last when nothing follows it or the next row has another level,
            // i.e. the next thread.
            if (index == list.Count - 1 || (index < list.Count - 1 && list[index + 1].Level != virtualItemToUpdate.Level))
            {
                virtualItemToUpdate.Position = Position.LastChild;
            }
            else
            {
                virtualItemToUpdate.Position = Position.MiddleChild;
            }
        }

        /// <summary>
        /// Applies data produced by the base manager: level 1 adds or refreshes a thread row, level
        /// 2 places a message under its thread like a newly created message.
        /// </summary>
        private void ListDataManager_ItemDataUpdated(object sender, VirtualItemDataUpdated e)
        {
            if (e.Level == 1)
            {
                var item = FindItem(e.Level, GetId(e.PrimaryKeys, null), e.PrimaryKeys, null);
                if (item == null)
                {
                    // Missing thread rows are only added when the event allows it; otherwise the
                    // update is dropped.
                    if (e.CanAddItem)
                    {
                        Add(new VirtualItem(e.Level, GetId(e.PrimaryKeys, null), e.PrimaryKeys, null));
                    }
                }
                else
                {
                    // Data is only replaced on rows that already hold data, so rows that were
                    // never loaded stay unloaded.
                    if (item?.Data != null)
                    {
                        item.Data = e.Data;
                    }
                }
            }
            else if (e.Level == 2)
            {
                // For message rows the secondary keys are the message's own sort keys; their last
                // element is the message id.
                ListItemId itemId = GetId(e.SecondaryKeys, null);
                // If the message belongs to an expanded thread, the child row is added under the
                // thread's keys unless it already exists.
                VirtualItem threadVirtualItem = this.expandedThreadsMap.GetThreadForMessage(itemId);
                if (threadVirtualItem != null)
                {
                    if (FindItem(e.Level, itemId, threadVirtualItem.PrimaryKeys, e.SecondaryKeys) == null)
                    {
                        Add(new VirtualItem(e.Level, itemId, threadVirtualItem.PrimaryKeys, e.SecondaryKeys));
                    }
                }

                // A negative thread id means the account is not available; the message is then not
                // placed in any thread.
                var threadId = GetThreadId(itemId);
                if (threadId >= 0)
                {
                    var threadAccountItem = new ListItemId(itemId.Account, threadId);
                    if (mailSummaryToThreadMap.TryGetThreadByThreadId(threadAccountItem, out var existingThreadVirtualItem))
                    {
                        // The message keys are added only once; the thread is re-sorted in either
                        // case because its derived keys may change.
                        if (!mailSummaryToThreadMap.ContainsSummary(itemId))
                        {
                            mailSummaryToThreadMap.AddMessage(threadAccountItem, e.SecondaryKeys);
                        }

                        UpdateThreadIfNecessary(existingThreadVirtualItem);

                        // When the thread is expanded but this message is not yet one of its
                        // recorded children, the child row is recorded and added.
                        if (this.expandedThreadsMap.ContainsThread(threadAccountItem) && !this.expandedThreadsMap.ContainsMessage(itemId))
                        {
                            this.expandedThreadsMap.AddMessage(threadAccountItem, itemId);
                            Add(new VirtualItem(level: 2, uniqueId: itemId, primaryKeys: existingThreadVirtualItem.PrimaryKeys, secondaryKeys: e.SecondaryKeys));
                        }
                    }
                    else
                    {
                        // An unknown thread becomes a new level-1 row whose keys come from this
                        // single message.
                        var messagePrimaryKeys = new List<IComparable[]>() { e.SecondaryKeys };
                        var newThreadVirtualItem = CreateNewThread(threadAccountItem, messagePrimaryKeys);
                        mailSummaryToThreadMap.AddThread(newThreadVirtualItem, messagePrimaryKeys);
                        Add(newThreadVirtualItem);
                    }
                }
            }
        }

        /// <summary>
        /// Here the primary comparables are the deleted message's sort keys, so GetId yields the
        /// message id.
        /// </summary>
        private void MailMessagesListManager_ItemDeleted(object sender, (int level, IComparable[] primaryComparables, IComparable[] secondaryComparables) e)
        {
            ListItemId summaryItemId = GetId(e.primaryComparables, null);

            // The child row, if shown, is removed first, using the thread's keys as primary and
            // the message keys as secondary so it matches the row as added.
            VirtualItem threadVirtualItem = this.expandedThreadsMap.GetThreadForMessage(summaryItemId);
            if (threadVirtualItem != null)
            {
                this.expandedThreadsMap.RemoveMessage(threadVirtualItem.ListItemId, summaryItemId);
                Remove(new VirtualItem(level: 2, uniqueId: summaryItemId, primaryKeys: threadVirtualItem.PrimaryKeys, secondaryKeys: e.primaryComparables));
            }

            if (mailSummaryToThreadMap.TryGetThreadBySummaryId(summaryItemId, out var existingThreadVirtualItem))
            {
                ListItemId existingThreadAccountItem = existingThreadVirtualItem.ListItemId;
                // Only when the map really held these keys does the thread change: with messages
                // left it is re-sorted, otherwise its row and map entry are removed.
                if (mailSummaryToThreadMap.RemoveMessage(e.primaryComparables))
                {
                    if (mailSummaryToThreadMap.GetChildrenCount(existingThreadAccountItem) > 0)
                    {
                        UpdateThreadIfNecessary(existingThreadVirtualItem);
                    }
                    else
                    {
                        mailSummaryToThreadMap.RemoveThread(existingThreadAccountItem);
                        Remove(existingThreadVirtualItem);
                    }
                }
            }
        }

        /// <summary>
        /// Batch form of the single delete; threads are re-sorted or removed once per thread
        /// instead of once per message.
        /// </summary>
        private void MailMessagesListManager_ItemsDeleted(object sender, IList<(int level, IComparable[] primaryComparables, IComparable[] secondaryComparables)> comparables)
        {
            // First pass: for each affected thread, the set of its message ids in this batch.
            var allMessagesByThreadId = new Dictionary<ListItemId, HashSet<ListItemId>>();
            foreach (var comparable in comparables)
            {
                var summaryItemId = GetId(comparable.primaryComparables, null);
                if (mailSummaryToThreadMap.TryGetThreadBySummaryId(summaryItemId, out var existingThreadVirtualItem))
                {
                    if (!allMessagesByThreadId.ContainsKey(existingThreadVirtualItem.ListItemId))
                    {
                        allMessagesByThreadId.Add(existingThreadVirtualItem.ListItemId, new HashSet<ListItemId>());
                    }

                    allMessagesByThreadId[existingThreadVirtualItem.ListItemId].Add(summaryItemId);
                }
            }

            // Second pass: removes each message; only the last one removed from a thread triggers
            // the thread update. Example: deleting a and b from thread {a, b, c}: after a, {b}
            // remains, so skip; after b the set is empty and one child is left, so re-sort once.
            foreach (var comparable in comparables)
            {
                var summaryItemId = GetId(comparable.primaryComparables, null);

                VirtualItem threadVirtualItem = this.expandedThreadsMap.GetThreadForMessage(summaryItemId);
                if (threadVirtualItem != null)
                {
                    this.expandedThreadsMap.RemoveMessage(threadVirtualItem.ListItemId, summaryItemId);
                    Remove(new VirtualItem(level: 2, uniqueId: summaryItemId, primaryKeys: threadVirtualItem.PrimaryKeys, secondaryKeys: comparable.primaryComparables));
                }

                if (mailSummaryToThreadMap.TryGetThreadBySummaryId(summaryItemId, out var existingThreadVirtualItem))
                {
                    ListItemId existingThreadAccountItem = existingThreadVirtualItem.ListItemId;
                    if (mailSummaryToThreadMap.RemoveMessage(comparable.primaryComparables))
                    {
                        var otherMessagesFromThread = allMessagesByThreadId[existingThreadAccountItem];
                        otherMessagesFromThread.Remove(summaryItemId);
                        if (otherMessagesFromThread.Any())
                        {
                            continue;
                        }

                        if (mailSummaryToThreadMap.GetChildrenCount(existingThreadAccountItem) > 0)
                        {
                            UpdateThreadIfNecessary(existingThreadVirtualItem);
                        }
                        else
                        {
                            mailSummaryToThreadMap.RemoveThread(existingThreadAccountItem);
                            Remove(existingThreadVirtualItem);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Rebuilds the thread's keys from the map, finds where a thread with those keys would sit
        /// and compares with the row's current index; the row is re-keyed only when the two indexes
        /// differ.
        /// </summary>
        private void UpdateThreadIfNecessary(VirtualItem threadVirtualItem)
        {
            var threadAccountItem = threadVirtualItem.ListItemId;
            var newThreadComparables = CreateThreadComparablesFromThreadMessages(threadAccountItem, mailSummaryToThreadMap.GetThreadMessages(threadAccountItem));
            var oldThreadComparables = FindItemIndex(1, threadAccountItem, newThreadComparables, null);
            var existingThreadVirtualItemIndex = FindItemIndex(threadVirtualItem);
            if (existingThreadVirtualItemIndex != oldThreadComparables)
            {
                UpdateItem(existingThreadVirtualItemIndex, threadVirtualItem.Level, newThreadComparables, null);
            }
        }

        /// <summary>
        /// Handles messages raised as created at level 2 with their sort keys as primary
        /// comparables; they join an existing thread row or start a new one.
        /// </summary>
        private void MailMessagesListManager_ItemCreated(object sender, (int level, IComparable[] primaryComparables, IComparable[] secondaryComparables, object data) e)
        {
            var accountItem = GetId(e.primaryComparables, null);
            // The thread comes from the account's thread service; a negative result, for an
            // unavailable account, drops the message.
            var threadId = GetThreadId(accountItem);

            if (threadId >= 0)
            {
                var threadAccountItem = new ListItemId(accountItem.Account, threadId);
                // Known thread: the message keys are added if missing and the thread re-sorted,
                // since a newer message can move the thread.
                if (mailSummaryToThreadMap.TryGetThreadByThreadId(threadAccountItem, out var existingThreadVirtualItem))
                {
                    if (!mailSummaryToThreadMap.ContainsSummary(accountItem))
                    {
                        mailSummaryToThreadMap.AddMessage(threadAccountItem, e.primaryComparables);
                    }

                    UpdateThreadIfNecessary(existingThreadVirtualItem);

                    // Expanded threads also get the message as a visible child, keyed by the
                    // thread's keys plus the message's keys.
                    if (this.expandedThreadsMap.ContainsThread(threadAccountItem) && !this.expandedThreadsMap.ContainsMessage(accountItem))
                    {
                        this.expandedThreadsMap.AddMessage(threadAccountItem, accountItem);
                        Add(new VirtualItem(level: 2, uniqueId: accountItem, primaryKeys: existingThreadVirtualItem.PrimaryKeys, secondaryKeys: e.primaryComparables));
                    }
                }
                else
                {
                    // Unknown thread: a new level-1 row is created from this message alone.
                    var messagePrimaryKeys = new List<IComparable[]>() { e.primaryComparables };
                    var newThreadVirtualItem = CreateNewThread(threadAccountItem, messagePrimaryKeys);
                    mailSummaryToThreadMap.AddThread(newThreadVirtualItem, messagePrimaryKeys);
                    Add(newThreadVirtualItem);
                }
            }
        }

        /// <summary>
        /// Only message-level updates are handled: the child row moves from old to new keys and the
        /// thread's recorded keys are replaced.
        /// </summary>
        private void MailMessagesListManager_ItemUpdated(object sender, VirtualItemUpdated e)
        {
            if (e.Level == 2)
            {
                // The id is read from the old secondary keys, so the row is found under the keys
                // it was stored with.
                var summaryAccountItem = GetId(null, e.OldSecondaryKeys);

                VirtualItem threadVirtualItem = this.expandedThreadsMap.GetThreadForMessage(summaryAccountItem);
                if (threadVirtualItem != null)
                {
                    UpdateItem(2, summaryAccountItem, threadVirtualItem.PrimaryKeys, e.OldSecondaryKeys,
                        threadVirtualItem.PrimaryKeys, e.NewSecondaryKeys);
                }

                var threadId = GetThreadId(summaryAccountItem);
                if (threadId >= 0)
                {
                    var threadAccountItem = new ListItemId(summaryAccountItem.Account, threadId);
                    if (mailSummaryToThreadMap.TryGetThreadByThreadId(threadAccountItem, out var existingThreadVirtualItem))
                    {
                        // Old keys are removed only if the message was recorded; the new keys are
                        // added in any case, so a message unknown to the map joins its thread
                        // here.
                        if (mailSummaryToThreadMap.ContainsSummary(summaryAccountItem))
                        {
                            mailSummaryToThreadMap.RemoveMessage(e.OldSecondaryKeys);
                        }

                        mailSummaryToThreadMap.AddMessage(threadAccountItem, e.NewSecondaryKeys);
                        UpdateThreadIfNecessary(existingThreadVirtualItem);
                    }
                }
            }
        }

        /// <inheritdoc/>
        protected override ListItemId GetId(IComparable[] comparables)
        {
            // A message's or thread's sort keys always end with its ListItemId, which is why the
            // last element is the id.
            return (ListItemId)comparables.Last();
        }

        /// <inheritdoc/>
        public override void LoadItemsData(IEnumerable<VirtualItem> items)
        {
            // Loading row data is the same as LoadData.
            LoadData(items);
        }

        /// <inheritdoc/>
        public override VirtualItem FindParent(VirtualItem virtualItem)
        {
            // Top-level rows, and any row whose level is not above zero, have no parent and return
            // null.
            VirtualItem parent = null;
            if (virtualItem.Level > 0)
            {
                // Child rows carry their thread's keys as primary keys, so a level-1 item with
                // those keys and the id read from them matches the thread row.
                var searchItem = new VirtualItem(level: virtualItem.Level - 1, uniqueId: GetId(virtualItem.PrimaryKeys, null), primaryKeys: virtualItem.PrimaryKeys, secondaryKeys: null);
                // Binary search relies on the data list staying sorted by the same comparison
                // VirtualItem uses.
                int index = this.data.BinarySearch(searchItem);
                if (index >= 0)
                {
                    parent = this.data[index];
                }
            }

            return parent;
        }

        /// <summary>
        /// Returns the accountItem of the only child from the thread of the specified threadAccountItem, if there is one. Null if there is none.
        /// </summary>
        public ListItemId GetOnlyChildOrDefault(ListItemId threadId)
        {
            ListItemId summaryAccountItem = null;
            // Only threads whose view model is loaded and reports exactly one message qualify;
            // other threads yield null.
            if (this.loadedThreadsMap.TryGetValue(threadId, out MailThreadListItemViewModel mailThreadListItemViewModel) && mailThreadListItemViewModel.MessageCount == 1)
            {
                //Assumption: MessageCount == 1 <=> mailSummaryToThreadMap.GetThreadMessages(threadAccountItem).Count() == 1.
                var comparables = mailSummaryToThreadMap.GetThreadMessages(threadId).FirstOrDefault();
                if (comparables != null)
                {
                    // The message id is the last element of the first recorded message's keys.
                    summaryAccountItem = GetId(comparables);
                }
            }

            return summaryAccountItem;
        }

        /// <summary>
        /// Caches account lookups used by thread-id and summary-id queries, which run for each
        /// message in the handlers.
        /// </summary>
        private IMailAccount GetMailAccount(Account account)
        {
            if (!this.mailAccountsCache.TryGetValue(account, out IMailAccount mailAccount))
            {
                mailAccount = this.application.GetAccount<IMailAccount>(account);
                if (mailAccount != null)
                {
                    this.mailAccountsCache.Add(account, mailAccount);
                }
            }

            return mailAccount;
        }

        /// <inheritdoc/>
        public IEnumerable<IMailMessageSummaryLight> GetMailMessageSummaries(IEnumerable<VirtualItem> virtualItems)
        {
            // Must be called on the dispatcher thread and blocks until the asynchronous fetch
            // completes.
            dispatcher.VerifyAccess();
            return GetMailMessageSummariesAsync(virtualItems).Result;
        }

        /// <inheritdoc/>
        public IEnumerable<MailListItemViewModel> GetMailMessageListItemViewModels(IEnumerable<VirtualItem> virtualItems)
        {
            // This is an iterator, so the dispatcher check runs when enumeration starts, not when
            // the method is called.
            dispatcher.VerifyAccess();
            foreach (VirtualItem virtualItem in virtualItems)
            {
                if (virtualItem.Level == 1)
                {
                    // A thread row yields the messages its view model exposes in MailMessages, so
                    // selecting a thread selects its messages.
                    foreach (MailListItemViewModel m in ((MailThreadListItemViewModel)virtualItem.Data).MailMessages)
                    {
                        yield return m;
                    }
                }
                else if (virtualItem.Level == 2)
                {
                    yield return (MailMessageListItemViewModel)virtualItem.Data;
                }
            }
        }

        /// <summary>
        /// Fetches summaries for thread rows and also returns, per thread, the message ids used, so
        /// callers can split results back by thread.
        /// </summary>
        private async Task<(Dictionary<ListItemId, IMailMessageSummaryLight>, Dictionary<ListItemId, IEnumerable<ulong>>)>
            GetMailMailMessageSummariesForThreadItemsWithMappingAsync(
                IEnumerable<VirtualItem> items, Func<ListItemId, IEnumerable<ulong>> summaryIdByThreadIdLocator)
        {
            dispatcher.VerifyAccess();

            List<Task<Dictionary<ListItemId, IMailMessageSummaryLight>>> tasks = new();
            var threadAccountItemToSummaryIdsMap =
                new Dictionary<ListItemId, IEnumerable<ulong>>();
            foreach (var accountGroup in items.GroupBy(g => g.ListItemId.Account))
            {
                foreach (var item in accountGroup)
                {
                    // The locator's ids are copied to a list so it runs once per thread; a thread
                    // appearing twice in the input would make Add throw.
                    threadAccountItemToSummaryIdsMap.Add(item.ListItemId,
                        summaryIdByThreadIdLocator(item.ListItemId).Select(x => x).ToList());
                }

                // All ids of one account are collected before Task.Run, so the worker reads only
                // its own list, not the shared dictionary.
                var accountSummaryIds = accountGroup
                    .SelectMany(item => threadAccountItemToSummaryIdsMap[item.ListItemId]).ToList();
                // One store query per account runs on the thread pool; accounts are queried
                // concurrently.
                tasks.Add(Task.Run(() => GetMailMessageSummariesInternal(
                    accountGroup.Key, accountSummaryIds)));
            }

            await Task.WhenAll(tasks).ConfigureAwait(false);

            // Results of all accounts are merged into one dictionary keyed by message id.
            return (tasks.SelectMany(x => x.Result)
                .ToDictionary(x => x.Key, x => x.Value), threadAccountItemToSummaryIdsMap);
        }

        /// <summary>
        /// Same fetch without the per-thread id mapping.
        /// </summary>
        private async Task<Dictionary<ListItemId, IMailMessageSummaryLight>>
            GetMailMailMessageSummariesForThreadItemsAsync(IEnumerable<VirtualItem> items, Func<ListItemId, IEnumerable<ulong>> summaryIdByThreadIdLocator)
        {
            dispatcher.VerifyAccess();
            return (await GetMailMailMessageSummariesForThreadItemsWithMappingAsync(items,
                summaryIdByThreadIdLocator).ConfigureAwait(false)).Item1;
        }

        /// <summary>
        /// Fetches summaries for message rows, whose own ids are the message ids, grouped and
        /// queried per account in parallel.
        /// </summary>
        private async Task<Dictionary<ListItemId, IMailMessageSummaryLight>>
            GetMailMailMessageSummariesInternalAsync(IEnumerable<VirtualItem> items)
        {
            dispatcher.VerifyAccess();
            List<Task<Dictionary<ListItemId, IMailMessageSummaryLight>>> tasks = new();
            foreach (var accountGroup in items.GroupBy(g => g.ListItemId.Account))
            {
                tasks.Add(Task.Run(() => GetMailMessageSummariesInternal(
                    accountGroup.Key, accountGroup.Select(i => (ulong)i.ListItemId.Id))));
            }

            await Task.WhenAll(tasks).ConfigureAwait(false);

            return tasks.SelectMany(x => x.Result).ToDictionary(x => x.Key, x => x.Value);
        }

        /// <summary>
        /// Thread rows and message rows are fetched concurrently; rows of any other level are
        /// ignored.
        /// </summary>
        private async Task<Dictionary<ListItemId, IMailMessageSummaryLight>>
            GetMailMessageSummariesForMixedItems(IEnumerable<VirtualItem> items, Func<ListItemId, IEnumerable<ulong>> summaryIdByThreadIdLocator)
        {
            var groupedVirtualItems = items.GroupBy(item => item.Level);
            List<Task<Dictionary<ListItemId, IMailMessageSummaryLight>>> tasks = new();
            foreach (var virtualItemsByLevel in groupedVirtualItems)
            {
                if (virtualItemsByLevel.Key == 1)
                {
                    tasks.Add(GetMailMailMessageSummariesForThreadItemsAsync(virtualItemsByLevel, summaryIdByThreadIdLocator));
                }
                else if (virtualItemsByLevel.Key == 2)
                {
                    tasks.Add(GetMailMailMessageSummariesInternalAsync(virtualItemsByLevel));
                }
            }

            await Task.WhenAll(tasks).ConfigureAwait(false);

            // A message chosen both directly and through its thread appears in both results, so
            // duplicates by key are dropped before building the dictionary.
            return tasks.SelectMany(x => x.Result).Distinct(summaryLightEqualityComparer)
                .ToDictionary(x => x.Key, x => x.Value);
        }

        /// <summary>
        /// Runs on a worker thread; an unavailable account or a null store result gives an empty
        /// dictionary instead of null.
        /// </summary>
        private Dictionary<ListItemId, IMailMessageSummaryLight> GetMailMessageSummariesInternal(
            Account account, IEnumerable<ulong> messageIds)
        {
            Dictionary<ListItemId, IMailMessageSummaryLight> mailMessageSummaries = null;
            IMailAccount mailAccount = application.GetAccount<IMailAccount>(account);
            if (mailAccount != null)
            {
                mailMessageSummaries = mailAccount.MailMessages.GetMailMessageSummariesData(messageIds.ToList());
            }

            return mailMessageSummaries ?? new Dictionary<ListItemId, IMailMessageSummaryLight>();
        }

        /// <inheritdoc/>
        public async Task<IEnumerable<IMailMessageSummaryLight>> GetMailMessageSummariesAsync(IEnumerable<VirtualItem> items)
        {
            // Uses the map's message ids, so only the messages the view knows for each thread are
            // returned, not every message the thread holds in the store.
            var mailMailMessageSummaries = await GetMailMessageSummariesForMixedItems(items, GetLocalSummaryIdsForThread).ConfigureAwait(false);
            return mailMailMessageSummaries.Values;
        }

        /// <inheritdoc/>
        protected override List<IComparable[]> LoadThreadChildren(VirtualItem threadItemRoot)
        {
            // Child keys are read from the store for the ids held by the loaded thread view model,
            // so the row must already have its data.
            MailThreadListItemViewModel mailThreadListItemViewModel = (MailThreadListItemViewModel)threadItemRoot.Data;
            List<IComparable[]> mailMessageSummaries = null;
            var mailMessageIds = mailThreadListItemViewModel.AllMailMessages.Select(m => m.Id);
            IMailAccount mailAccount = this.application.GetAccount<IMailAccount>(threadItemRoot.ListItemId.Account);
            if (mailAccount != null)
            {
                // Message ids are numbers, so the joined list forms a plain IN clause such as Id
                // IN (12,15,20).
                string where = $"Id IN ({string.Join(",", mailMessageIds)})";
                mailMessageSummaries = mailAccount.MailMessages.GetMailMessageSummaries(PrimarySort.SortProperties, where);
            }

            // An unavailable account or a null result gives no children.
            return mailMessageSummaries ?? new List<IComparable[]>();
        }

        private void Application_MessageFlagsChanged(object sender, AccountMessageFlagsChangedEventArgs e)
        {
        }

        /// <summary>
        /// Event handler: exceptions are reported to telemetry and logged instead of leaving the
        /// handler.
        /// </summary>
        private void MailAccount_ThreadMessageDeleted(object sender, ThreadMessagesDeletedEventArgs e)
        {
            try
            {
                this.MailMessageDeletedHandler(e.ThreadMessages.Select(m => (m.ThreadId, m.Message)));
            }
            catch (Exception ex)
            {
                telemetry.SendException(ex);
                logger.LogError(ex);
            }
        }

        /// <summary>
        /// Entry for deletions that arrive as summaries: the sort keys are computed from each
        /// summary before the shared deletion path.
        /// </summary>
        private void MailMessageDeletedHandler(IEnumerable<(int threadId, IMailMessageSummaryLight message)> threadMessages)
        {
            foreach (var (threadId, message) in threadMessages)
            {
                logger.LogInfo($"MailMessageDeletedHandler message.Id:{message.Id}, message.Subject:{message.Subject} threadId:{threadId} accountId:{message.Account.Id}");
            }

            IEnumerable<(int threadId, IComparable[] comparables)> rawMailMessageComparables = threadMessages.Select(
                tm => (tm.threadId, ListDataManagerHelper.GetComparables(PrimarySort.SortProperties, tm.message)));
            MailMessageDeletedHandlerInternal(rawMailMessageComparables.ToList());
        }

        /// <summary>
        /// Entry for deletions whose sort keys are already known, as when taken from the thread
        /// map.
        /// </summary>
        private void MailMessageDeletedHandler(List<(int threadId, IComparable[] comparables)> threadMessages)
        {
            foreach (var (threadId, comparables) in threadMessages)
            {
                var mailMessageId = GetId(comparables);
                logger.LogInfo($"MailMessageDeletedHandler message.Id:{mailMessageId.Id}, threadId:{threadId} accountId:{mailMessageId.Account.Id}");
            }
            MailMessageDeletedHandlerInternal(threadMessages);
        }

        /// <summary>
        /// First removes each message from its loaded thread view model, then raises one batched
        /// level-2 delete that updates the map and rows.
        /// </summary>
        private void MailMessageDeletedHandlerInternal(List<(int threadId, IComparable[] comparables)> threadMessages)
        {
            foreach (var (threadId, comparables) in threadMessages)
            {
                ListItemId deletedMessageId = GetId(comparables);
                UpdateLoadedThreadsMapOnMessageDeleted(deletedMessageId.Account, threadId, deletedMessageId.Id);
            }

            RaiseItemsDeleted(this, threadMessages.Select(m => (2, m.comparables, (IComparable[])null)).ToList());
        }

        /// <summary>
        /// Edits only view models: rows and the map change later through the raised delete event.
        /// </summary>
        private void UpdateLoadedThreadsMapOnMessageDeleted(Account account, int threadId, int messageId)
        {
            var messageListId = new ListItemId(account, messageId);
            // Thread id zero or negative means no thread to update.
            if (threadId > 0)
            {
                var threadMapId = new ListItemId(account, threadId);
                if (mailSummaryToThreadMap.TryGetThreadByThreadId(threadMapId, out VirtualItem messageThread))
                {
                    var topMailListItem = messageThread?.Data as MailListItemViewModel;
                    if (topMailListItem != null)
                    {
                        logger.LogInfo($"UpdateLoadedThreadsMapOnMessageDeleted: Removing from Thread.Subject {topMailListItem.Subject}");
                    }

                    // The thread may be in the map without a loaded view model, in which case only
                    // logging happens.
                    if (loadedThreadsMap.TryGetValue(messageThread.ListItemId, out MailThreadListItemViewModel mailThreadListItemViewModel))
                    {
                        MailMessageListItemViewModel messageToRemove =
                            mailThreadListItemViewModel.AllMailMessages.FirstOrDefault(x => x.AccountItem == messageListId);
                        if (messageToRemove != null)
                        {
                            logger.LogInfo($"UpdateLoadedThreadsMapOnMessageDeleted: Removing messageId:{messageToRemove.Id}");
                            mailThreadListItemViewModel.RemoveMessage(messageToRemove, out var removedLeadMessage);
                            // A view model left with no messages is dropped, so LoadData rebuilds
                            // it if the thread row is loaded again.
                            if (!mailThreadListItemViewModel.MailMessages.Any())
                            {
                                loadedThreadsMap.Remove(messageThread.ListItemId);
                            }
                        }
                    }
                }
                else
                {
                    logger.LogInfo("UpdateLoadedThreadsMapOnMessageDeleted: thread not found");
                }
            }
        }

        /// <summary>
        /// Async void handler: the try keeps exceptions from escaping to the event source;
        /// cancellation is silently ignored.
        /// </summary>
        private async void MailAccount_MailMessagesCreated(object sender, MailMessagesCreated e)
        {
            try
            {
                await MailMessageCreatedHandler((sender as IMailAccount).Account, e.Messages);
            }
            catch (OperationCanceledException)
            {
            }
            catch (Exception ex)
            {
                telemetry.SendException(ex);
                logger.LogError(ex);
            }
        }

        /// <summary>
        /// Splits created messages into ones that may be shown and ones that fail the deleted flag
        /// or folder rules, then runs the query filter on the rest.
        /// </summary>
        private async Task MailMessageCreatedHandler(Account account, IEnumerable<IMailMessageSummaryLight> messages)
        {
            logger.LogInfo($"MailMessageCreatedHandler messages.Count:{messages.Count()}, accountId:{account.Id}");

            // A message flagged deleted, or from an excluded folder or outside an included one, is
            // never added.
            var deletedMessages = messages.Where(m =>
                m.CombinedFlags.HasFlag(MailMessageFlags.Deleted) || !threadFolderFilters.PassesFilters(m));

            IEnumerable<IMailMessageSummaryLight> filteredMessages = messages.Where(m =>
                !deletedMessages.Select(x => x.Id).Contains(m.Id));

            // The base filter decides which messages match the list query; this call may run
            // asynchronously.
            messages = await FilterItemsAsync(account, filteredMessages, true);

            foreach (var message in messages)
            {
                // Each matching message updates its loaded thread view model, then is raised as a
                // created level-2 item so it joins or starts a thread row.
                UpdateLoadedThreadsMapOnMessageCreated(message, dependency: true);

                var comparables = ListDataManagerHelper.GetComparables(PrimarySort.SortProperties, message);
                RaiseItemCreated(this, (2, comparables, null, null));
            }

            // Messages that pass the folder rules but not the query are not added as thread rows;
            // they are only shown as children of threads that are already expanded.
            var deletedMessagesToRemove = filteredMessages.Where(m =>
                !messages.Select(x => x.Id).Contains(m.Id));
            foreach (var message in deletedMessagesToRemove)
            {
                var itemId = new ListItemId(message.Account, (int)message.Id);
                var threadId = GetThreadId(itemId);
                if (threadId > 0)
                {
                    var threadAccountItem = new ListItemId(message.Account, threadId);
                    var existingThreadVirtualItem = expandedThreadsMap.GetThread(threadAccountItem);
                    // A child row is added only if the thread is expanded and the message is not
                    // already listed under it.
                    if (existingThreadVirtualItem != null &&
                        !expandedThreadsMap.ContainsMessage(itemId))
                    {
                        expandedThreadsMap.AddMessage(existingThreadVirtualItem.ListItemId, itemId);
                        var comparables = ListDataManagerHelper.GetComparables(PrimarySort.SortProperties, message);
                        Add(new VirtualItem(level: 2, uniqueId: itemId,
                            primaryKeys: existingThreadVirtualItem.PrimaryKeys, secondaryKeys: comparables));
                    }
                }
            }
        }

        /// <summary>
        /// Updates the message if the loaded thread view model has it, otherwise adds a new message
        /// view model; threads without a loaded view model are left alone.
        /// </summary>
        private void UpdateLoadedThreadsMapOnMessageCreated<T>(T message, bool dependency)
            where T : IHasFlags, IHasUid, IHasUtcDeliveryDate, IHasLocalDeliveryDate, IHasSubject, IHasFolderId,
                ISupportAttachments, IHasSenderCache, IHasToCache, IHasSize, IHasImportance, IHasCombinedFlags,
                IHasClientFlags, IHasAccount
        {
            var threadId = GetThreadId(new ListItemId(message.Account, (int)message.Id));
            if (threadId > 0)
            {
                var threadAccountId = new ListItemId(message.Account, threadId);
                if (loadedThreadsMap.TryGetValue(threadAccountId, out MailThreadListItemViewModel threadViewModel))
                {
                    // Messages are matched by id number only, not by account, inside the thread
                    // view model.
                    if (threadViewModel.AllMailMessages.FirstOrDefault(x => x.AccountItem.Id == (int)message.Id) != null)
                    {
                        threadViewModel.UpdateMessage(message, dependencyChild: true);
                    }
                    else
                    {
                        threadViewModel.AddMessage(this.mailMessageViewModelFactory.Create(message), dependency);
                    }
                }
            }
        }

        /// <summary>
        /// Async void handler; the flag tells whether any modification touched the modified-flags
        /// column, which selects whether filter columns are included.
        /// </summary>
        private async void MailAccount_MailMessagesUpdated(object sender, MailMessagesModifications e)
        {
            try
            {
                await MailMessageUpdatedHandler((sender as IMailAccount).Account, e.Items,
                    e.AnyHasColumn(MailMessageSummaryColumn.ModifiedFlagsBits));
            }
            catch (OperationCanceledException)
            {
            }
            catch (Exception ex)
            {
                telemetry.SendException(ex);
                logger.LogError(ex);
            }
        }

        /// <summary>
        /// Sorts updated messages into three groups: no longer allowed (deleted), still matching
        /// the query (updated), and allowed but not matching the query (dropped from thread keys).
        /// </summary>
        private async Task MailMessageUpdatedHandler(Account account, IReadOnlyList<MailMessageSummary> messages, bool includeFilterColumns)
        {
            logger.LogInfo($"MailMessageUpdatedHandler messages.Count:{messages.Count}, accountId:{account.Id}");
            if (messages.Any())
            {
                // Messages now flagged deleted or failing the folder rules are routed through
                // deletion, with their thread id looked up from the store.
                var messagesWithToBeDeletedDeleted = messages.Where(m =>
                    m.CombinedFlags.HasFlag(MailMessageFlags.Deleted) || !threadFolderFilters.PassesFilters(m));
                if (messagesWithToBeDeletedDeleted.Any())
                {
                    MailMessageDeletedHandler(messagesWithToBeDeletedDeleted
                        .Select((m) => (GetThreadId(new ListItemId(m.Account, (int)m.Id)), (IMailMessageSummaryLight)m)));
                }

                var remainingMessages = messages.Except(messagesWithToBeDeletedDeleted);
                if (remainingMessages.Any())
                {
                    // Messages still matching the query refresh their thread view model and are
                    // raised as updates.
                    var filteredMessages = await FilterItemsAsync(account, remainingMessages, includeFilterColumns);
                    foreach (var message in filteredMessages)
                    {
                        UpdateLoadedThreadsMapOnMessageUpdated(message);

                        // Old keys come from the map when recorded, so the row can be found under
                        // the keys it was stored with.
                        var comparables = GetOldPrimary(message);

                        var newPrimaryKeys = ListDataManagerHelper.GetComparables(PrimarySort.SortProperties, message);

                        RaiseItemUpdated(2, null, null, newPrimaryKeys, comparables, null, true);
                    }

                    // Allowed messages that no longer match the query; their keys are taken out of
                    // the thread so they stop shaping its sort order.
                    var messagesToCheckIfTheyAreTheFirstInTheirThread = remainingMessages.Where(remainingMessage =>
                        !filteredMessages.Select(x => x.Id).Contains(remainingMessage.Id)).ToList();

                    // Groups these messages by owning thread, so each thread is re-sorted or
                    // removed once, as in the batch delete.
                    Dictionary<ListItemId, HashSet<ListItemId>> allMessagesByThreadId = new();
                    foreach (var message in messagesToCheckIfTheyAreTheFirstInTheirThread)
                    {
                        var summaryItemId = new ListItemId(message.Account, (int)message.Id);
                        if (mailSummaryToThreadMap.TryGetThreadBySummaryId(summaryItemId, out var existingThreadVirtualItem))
                        {
                            if (!allMessagesByThreadId.ContainsKey(existingThreadVirtualItem.ListItemId))
                            {
                                allMessagesByThreadId.Add(existingThreadVirtualItem.ListItemId, new HashSet<ListItemId>());
                            }

                            allMessagesByThreadId[existingThreadVirtualItem.ListItemId].Add(summaryItemId);
                        }
                    }

                    foreach (var message in messagesToCheckIfTheyAreTheFirstInTheirThread)
                    {
                        var itemId = new ListItemId(message.Account, (int)message.Id);
                        var threadId = GetThreadId(itemId);
                        if (threadId > 0)
                        {
                            var threadAccountItem = new ListItemId(message.Account, threadId);

                            //update the message as deleted in the thread because the thread message
                            //maybe is no longer message that should be in the thread
                            if (mailSummaryToThreadMap.TryGetThreadByThreadId(threadAccountItem,
                                out var existingThreadVirtualItem) &&
                                mailSummaryToThreadMap.TryGetSummary(itemId, out var comparables))
                            {
                                mailSummaryToThreadMap.RemoveMessage(comparables);

                                // Only after the last message of this batch from the thread does
                                // the thread get re-sorted, or removed when it has no recorded
                                // messages left.
                                var otherMessagesFromThread = allMessagesByThreadId[threadAccountItem];
                                otherMessagesFromThread.Remove(itemId);
                                if (!otherMessagesFromThread.Any())
                                {
                                    if (mailSummaryToThreadMap.GetChildrenCount(threadAccountItem) > 0)
                                    {
                                        UpdateThreadIfNecessary(existingThreadVirtualItem);
                                    }
                                    else
                                    {
                                        mailSummaryToThreadMap.RemoveThread(threadAccountItem);
                                        Remove(existingThreadVirtualItem);
                                    }
                                }
                            }

                            // The message stays in the loaded thread view model and, if expanded,
                            // as a child row moved to its new keys.
                            if (loadedThreadsMap.TryGetValue(threadAccountItem, out var mailThreadListItemViewModel))
                            {
                                if (expandedThreadsMap.ContainsThread(threadAccountItem))
                                {
                                    var threadVirtualItem = expandedThreadsMap.GetThread(threadAccountItem);
                                    if (threadVirtualItem != null)
                                    {
                                        var oldPrimaryKeys = GetOldPrimary(message);
                                        var newPrimaryKeys = ListDataManagerHelper.GetComparables(PrimarySort.SortProperties, message);
                                        UpdateItem(2, itemId,
                                            threadVirtualItem.PrimaryKeys, oldPrimaryKeys,
                                            threadVirtualItem.PrimaryKeys, newPrimaryKeys);
                                    }
                                }

                                //update thread message
                                if (mailThreadListItemViewModel.AllMailMessages.FirstOrDefault(x => x.AccountItem.Id == (int)message.Id) != null)
                                {
                                    // dependencyChild false here, unlike the other update paths,
                                    // which pass true.
                                    mailThreadListItemViewModel.UpdateMessage(message, dependencyChild: false);
                                }
                                else
                                {
                                    mailThreadListItemViewModel.AddMessage(this.mailMessageViewModelFactory.Create(message), false);
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Indexed messages only matter while a search is active; they are treated like created
        /// messages so new search hits appear.
        /// </summary>
        private async void MailAccount_MailMessagesIndexed(object sender, MailMessagesIndexed e)
        {
            if (string.IsNullOrEmpty(options.SearchText))
                return;

            try
            {
                await MailMessageCreatedHandler((sender as IMailAccount).Account, e.Messages);
            }
            catch (OperationCanceledException)
            {
            }
            catch (Exception ex)
            {
                telemetry.SendException(ex);
                logger.LogError(ex);
            }
        }

        /// <summary>
        /// Same as the created case but always passes true when adding a missing message.
        /// </summary>
        private void UpdateLoadedThreadsMapOnMessageUpdated(IMailMessageSummaryLight message)
        {
            var threadId = GetThreadId(new ListItemId(message.Account, (int)message.Id));
            if (threadId > 0)
            {
                var threadAccountId = new ListItemId(message.Account, threadId);
                if (loadedThreadsMap.TryGetValue(threadAccountId, out var threadViewModel))
                {
                    if (threadViewModel.AllMailMessages.FirstOrDefault(x => x.AccountItem.Id == (int)message.Id) != null)
                    {
                        threadViewModel.UpdateMessage(message, dependencyChild: true);
                    }
                    else
                    {
                        threadViewModel.AddMessage(this.mailMessageViewModelFactory.Create(message), dependencyChild: true);
                    }
                }
            }
        }

        /// <summary>
        /// For each rebuilt message: if it left a thread it is first deleted from that thread, then
        /// processed as a plain update without filter columns.
        /// </summary>
        private async void MailAccount_MailMessagesRebuilt(object sender, OfficeSuite.Mail.Core.Messages.MailMessagesRebuilt e)
        {
            // Building this dictionary throws if the same message id appears twice among the
            // deleted thread messages.
            var messageIdToThreadIds = e.DeletedThreadMessages.ToDictionary(x => x.Message.Id, x => x.ThreadId);
            foreach (var message in e.Messages)
            {
                try
                {
                    // Deleting from the old thread first means the later update places the message
                    // under its current thread.
                    if (messageIdToThreadIds.TryGetValue(message.Id, out var threadId))
                    {
                        this.MailMessageDeletedHandler(
                            new List<(int threadId, IMailMessageSummaryLight message)> { (threadId, message) });
                    }

                    await MailMessageUpdatedHandler((sender as IMailAccount).Account, new[] { message }, false);
                }
                catch (Exception ex)
                {
                    telemetry.SendException(ex);
                    logger.LogError(ex);
                }
            }
        }

        /// <summary>
        /// The ExecuteFilterAsync function filters the entities based on the specified query options.
        /// </summary>
        /// <param name="entities">entities to filter</param>
        /// <param name="queryOptions">specified query options</param>
        /// <param name="includeFilterColumns">if the columns specified in the query should be included in the resulted collection</param>
        /// <returns>Filtered collection</returns>
        protected override IEnumerable<IMailMessageSummaryLight> ExecuteFilterAsync(
            IEnumerable<IMailMessageSummaryLight> entities, QueryOptions queryOptions, bool includeFilterColumns)
        {
            // Applies the injected filter to the entities with the given options; the filtering
            // itself is synchronous.
            return queryOptionsFilter.Filter(entities, queryOptions, includeFilterColumns);
        }

        /// <inheritdoc/>
        protected override IAccount GetAccount(Account account)
        {
            // Resolves the account as a mail account; null when it is not available.
            return this.application.GetAccount<IMailAccount>(account);
        }

        /// <summary>
        /// Used as the id factory passed to the search service, pairing an account with a store id.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        private ListItemId CreateAccountItem(Account account, ulong id)
        {
            return new ListItemId(account, (int)id);
        }

        /// <inheritdoc/>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        protected override ListItemId CreateAccountItem(Account account, IMailMessageSummaryLight entity)
        {
            return CreateAccountItem(account, entity.Id);
        }

        /// <inheritdoc/>
        protected override Task<IEnumerable<ListItemId>> GetItemIdsMatchingSearchAsync(IAccount account, ListQueryOptions listQueryOptions)
        {
            // Only the first search query's SQL is used; no queries gives an empty string. Text
            // and query come from the argument, while Parameters come from the manager's own
            // options.
            string query = listQueryOptions.SearchQueries.FirstOrDefault()?.SqlQuery ?? string.Empty;

            return account.Search.SearchAsync(
                new SearchServiceQuery(
                    listQueryOptions.SearchText,
                    query,
                    options.Parameters),
                listQueryOptions.SearchLogicalOperator,
                this.CreateAccountItem);
        }

        /// <inheritdoc/>
        protected override IEnumerable<ListItemId> SatisfiesSearch(IAccount account, IReadOnlyList<ListItemId> itemIds, ListQueryOptions options)
        {
            // The parameter named options hides the base field here, so every search value comes
            // from the argument.
            string query = options.SearchQueries.FirstOrDefault()?.SqlQuery ?? string.Empty;

            return account.Search.SatisfiesSearch(itemIds,
                new SearchServiceQuery(
                    options.SearchText,
                    query,
                    options.Parameters),
                options.SearchLogicalOperator,
                this.CreateAccountItem);
        }

        /// <inheritdoc/>
        protected override List<IComparable[]> LoadItems(IAccount account, QueryOptions queryOptions)
        {
            // The where clause comes from the query builder and is run against the account's
            // message store with the primary sort properties.
            string where = queryBuilder.BuildWhere(queryOptions, true);
            return (account as IMailAccount).MailMessages.GetMailMessageSummaries(PrimarySort.SortProperties, where);
        }

        /// <inheritdoc/>
        public override void LoadData(IEnumerable<VirtualItem> items)
        {
            // Must run on the dispatcher thread: the fetch helper checks access before starting,
            // and results are applied to rows and shared maps afterwards.
            try
            {
                logger.LogInfo($"LoadData requested load of {items.Count()} virtual items.");

                Task<(Dictionary<ListItemId, IMailMessageSummaryLight>, Dictionary<ListItemId, IEnumerable<ulong>>)> accountItemToSummaryIdsMap = null;
                List<Task> tasks = new();
                var itemsByLevel = items.GroupBy(item => item.Level);
                foreach (var levelGroup in itemsByLevel)
                {
                    // Only thread rows start a fetch; message rows take their data from the thread
                    // view models built here or earlier.
                    if (levelGroup.Key == 1)
                    {
                        accountItemToSummaryIdsMap = GetMailMailMessageSummariesForThreadItemsWithMappingAsync(levelGroup,
                            GetAllSummaryIdsForThread);
                        tasks.Add(accountItemToSummaryIdsMap);
                    }
                }

                // Blocks until the per-account fetches finish.
                Task.WaitAll(tasks.ToArray());

                dispatcher.VerifyAccess();

                if (accountItemToSummaryIdsMap != null)
                {
                    var mailMessages = accountItemToSummaryIdsMap.Result.Item1;
                    var threadAccountItemToSummaryIdsMap = accountItemToSummaryIdsMap.Result.Item2;
                    // For each thread row, its store ids are split into messages the view already
                    // records and messages it does not; both must pass the folder rules.
                    foreach (var item in itemsByLevel.FirstOrDefault(i => i.Key == 1))
                    {
                        var summaryItems = threadAccountItemToSummaryIdsMap[item.ListItemId];
                        List<IMailMessageSummaryLight> messagesFound = new();
                        List<IMailMessageSummaryLight> messagesNotFound = new();
                        foreach (var id in summaryItems)
                        {
                            var accountItem = new ListItemId(item.ListItemId.Account, (int)id);
                            if (mailMessages.TryGetValue(accountItem, out var message))
                            {
                                if (threadFolderFilters.PassesFilters(message))
                                {
                                    // Only recorded messages build the view model; the rest are
                                    // added afterwards with dependencyChild false.
                                    if (mailSummaryToThreadMap.ContainsSummary(accountItem))
                                    {
                                        messagesFound.Add(message);
                                    }
                                    else
                                    {
                                        messagesNotFound.Add(message);
                                    }
                                }
                            }
                        }

                        // A thread none of whose messages are recorded gets no data and is not
                        // cached.
                        if (messagesFound.Any())
                        {
                            var threadViewModel = this.mailThreadViewModelFactory.Create(item.ListItemId,
                                messagesFound.Select(s => this.mailMessageViewModelFactory.Create(s)));
                            foreach (var message in messagesNotFound)
                            {
                                threadViewModel.AddMessage(this.mailMessageViewModelFactory.Create(message), dependencyChild: false);
                            }

                            item.Data = threadViewModel;
                            // A stale view model for the same thread is replaced, so the cache
                            // always holds the latest one.
                            if (loadedThreadsMap.TryGetValue(item.ListItemId, out _))
                            {
                                loadedThreadsMap.Remove(item.ListItemId);
                            }

                            loadedThreadsMap.Add(item.ListItemId, threadViewModel);
                        }
                    }
                }

                // Message rows are handled after thread rows so that threads loaded in this same
                // call can supply their children.
                var messageItems = itemsByLevel.FirstOrDefault(i => i.Key == 2);
                if (messageItems != null && messageItems.Any())
                {
                    foreach (var item in messageItems)
                    {
                        var threadId = GetThreadId(item.ListItemId);
                        if (threadId >= 0)
                        {
                            var threadAccountItem = new ListItemId(item.ListItemId.Account, threadId);
                            // A message whose thread has no loaded view model keeps no data and
                            // only logs a warning.
                            if (!this.loadedThreadsMap.TryGetValue(threadAccountItem, out var threadViewModel))
                            {
                                logger.LogWarn($"Thread view model was not loaded for {item.ListItemId}");
                                continue;
                            }
                            // The child row takes the very view model instance held by its thread,
                            // so changes to the thread show in both rows.
                            item.Data = threadViewModel.AllMailMessages.FirstOrDefault(m => m.AccountItem == item.ListItemId);
                            if (item.Data == null)
                            {
                                logger.LogWarn(
                                    "Thread item.Data was not loaded, because it was not found in threadViewModel.AllMailMessages. " +
                                    $"ThreadId:{threadViewModel.Id}, ThreadSubject: {threadViewModel.Subject}, ThreadMessageCount:{threadViewModel.MessageCount}");
                            }
                        }
                        else
                        {
                            logger.LogWarn($"ThreadId was not found for {item.ListItemId}");
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // The exception is reported and rethrown, so callers still see the failure.
                telemetry.SendException(e);
                throw;
            }
        }

        /// <summary>
        /// Gets the thread id of the specified accountItem
        /// </summary>
        /// <returns>The thread id if the id is not -1 or 0</returns>
        public int GetThreadId(ListItemId accountItem)
        {
            // Returns -1 when the account is not available; otherwise whatever the thread service
            // reports.
            int threadId = -1;
            IMailAccount mailAccount = GetMailAccount(accountItem.Account);
            if (mailAccount != null)
            {
                threadId = mailAccount.MailMessageThreadService.GetThreadId((ulong)accountItem.Id);
            }

            return threadId;
        }

        /// <summary>
        /// All message ids the thread service holds for the thread, which may include messages the
        /// view does not record; empty when the account is missing.
        /// </summary>
        private IEnumerable<ulong> GetAllSummaryIdsForThread(ListItemId accountItem)
        {
            var messageIds = Enumerable.Empty<ulong>();
            var mailAccount = GetMailAccount(accountItem.Account);
            if (mailAccount != null)
            {
                messageIds = mailAccount.MailMessageThreadService.GetSummaryIdsForThread(accountItem.Id);
            }

            return messageIds;
        }

        /// <summary>
        /// Only the ids this view records for the thread, read from the map on the dispatcher
        /// thread.
        /// </summary>
        private IEnumerable<ulong> GetLocalSummaryIdsForThread(ListItemId thread)
        {
            dispatcher.VerifyAccess();
            return mailSummaryToThreadMap.GetThreadMessages(thread).Select(m => (ulong)GetId(m).Id);
        }

        private void MailAccount_ThreadsMerged(object sender, OfficeSuite.Mail.Storage.Events.ThreadsMergedEventArgs e)
        {
            // Runs the merge without awaiting; failures surface through Forget with the logger.
            ThreadsMergedHandler(((IAccount)sender).Account, e).Forget(this.logger);
        }

        /// <summary>
        /// Removes the deleted thread's messages from the view, then brings the remaining thread's
        /// messages in as created messages.
        /// </summary>
        private async Task ThreadsMergedHandler(Account account, OfficeSuite.Mail.Storage.Events.ThreadsMergedEventArgs e)
        {
            try
            {
                ListItemId deletedThreadId = new ListItemId(account, e.DeletedThreadId);
                // If the deleted thread is shown, all its recorded messages go through deletion
                // under the deleted thread's id.
                if (mailSummaryToThreadMap.TryGetThreadByThreadId(deletedThreadId, out VirtualItem messageThread))
                {
                    List<IComparable[]> allMessageSummaryIds =
                        mailSummaryToThreadMap.GetThreadMessages(deletedThreadId).ToList();
                    MailMessageDeletedHandler(allMessageSummaryIds.Select(x => (deletedThreadId.Id, x)).ToList());
                }

                ListItemId remainingThreadId = new ListItemId(account, e.RemainingThreadId);
                // The remaining thread is in view: only messages the store lists for it but the
                // map lacks are added.
                if (mailSummaryToThreadMap.TryGetThreadByThreadId(remainingThreadId, out var _))
                {
                    IMailAccount mailAccount =
                        this.application.GetAccount<IMailAccount>(remainingThreadId.Account);
                    if (mailAccount != null)
                    {
                        IEnumerable<ulong> allThreadSummaryIds =
                            mailAccount.MailMessageThreadService.GetSummaryIdsForThread(remainingThreadId.Id);

                        var existingThreadSummaryIdsInView =
                            this.mailSummaryToThreadMap.GetThreadMessages(remainingThreadId)
                                .Select(m => (ulong)this.GetId(m).Id);
                        // Missing ids are the store's thread ids minus those recorded in the map;
                        // messages just removed from the deleted thread count as missing here.
                        var missingSummaryIds = allThreadSummaryIds.Except(existingThreadSummaryIdsInView);

                        var missingMessages = mailAccount.MailMessages.GetMailMessageSummariesLight(missingSummaryIds);

                        logger.LogInfo(
                            $"ThreadsMergedHandler: merging thread id={e.DeletedThreadId}, account id={account.Id}" +
                            $" into thread id={e.RemainingThreadId}, remaining thread present in view");

                        // The created path filters these messages and places them under their
                        // thread like new mail.
                        await this.MailMessageCreatedHandler(remainingThreadId.Account, missingMessages);
                    }
                }
                else
                {
                    // The remaining thread is not in view, so all its messages are sent through
                    // the created path, which can create its row.
                    IMailAccount mailAccount =
                        this.application.GetAccount<IMailAccount>(remainingThreadId.Account);
                    if (mailAccount != null)
                    {
                        IEnumerable<ulong> summaryIdsOfThread =
                            mailAccount.MailMessageThreadService.GetSummaryIdsForThread(remainingThreadId.Id);

                        var messagesInThread = mailAccount.MailMessages.GetMailMessageSummariesLight(summaryIdsOfThread);

                        logger.LogInfo(
                            $"ThreadsMergedHandler: merging thread id={e.DeletedThreadId}, account id={account.Id}" +
                            $" into thread id={e.RemainingThreadId}, remaining thread NOT present in view");

                        await this.MailMessageCreatedHandler(remainingThreadId.Account, messagesInThread);
                    }
                }
            }
            catch (Exception ex)
            {
                // Reported and rethrown so the failure reaches Forget.
                this.telemetry.SendException(ex);
                throw;
            }
        }

        /// <summary>
        /// Old sort keys of a message: the recorded ones if the map has them, otherwise computed
        /// from the current message, in which case old and new keys are equal.
        /// </summary>
        private IComparable[] GetOldPrimary(IMailMessageSummaryLight message)
        {
            if (!this.mailSummaryToThreadMap.TryGetSummary(new ListItemId(message.Account, (int)message.Id), out var oldPrimaryKeys))
            {
                oldPrimaryKeys = ListDataManagerHelper.GetComparables(
                    PrimarySort.SortProperties,
                    message);
            }

            return oldPrimaryKeys;
        }

        /// <summary>
        /// Treats two entries as equal when their ListItemId keys are equal, whatever summaries
        /// they hold.
        /// </summary>
        private sealed class SummaryLightEqualityComparer : IEqualityComparer<KeyValuePair<ListItemId, IMailMessageSummaryLight>>
        {
            public bool Equals(KeyValuePair<ListItemId, IMailMessageSummaryLight> x, KeyValuePair<ListItemId, IMailMessageSummaryLight> y)
            {
                return x.Key.Equals(y.Key);
            }

            public int GetHashCode(KeyValuePair<ListItemId, IMailMessageSummaryLight> obj)
            {
                return obj.Key.GetHashCode();
            }
        }

        /// <summary>
        /// Folder rules for thread membership, active only when the query selects exactly one
        /// folder.
        /// </summary>
        private class ThreadFolderFilters
        {
            private readonly HashSet<ulong> excludedFolderIds;
            private readonly HashSet<ulong> includedFolderIds;

            public ThreadFolderFilters(IMailApplication application, ListQueryOptions options)
            {
                // With zero or several folders both sets stay null and every message passes.
                var folders = options.AccountFolders;
                if (folders.Count() == 1)
                {
                    var folder = folders.First();
                    var mailAccount = application.GetAccount<IMailAccount>(folder.Account);
                    if (mailAccount != null)
                    {
                        // Collects this account's drafts and outbox folders.
                        var accountFolders = mailAccount.Folders.GetAllFolders()
                            .Where(f =>
                                f.FolderAttributes.HasFlag(MailFolderAttributes.Drafts) ||
                                f.FolderFlags.HasFlag(FolderFlags.Outbox)
                            ).Select(f => new AccountFolder(mailAccount.Account, f.Id))
                            .ToList();

                        // Viewing an ordinary folder keeps drafts and outbox folders out
                        // of threads. Viewing one of those folders shows only that folder.
                        if (!accountFolders.Contains(folder))
                        {
                            this.excludedFolderIds = new HashSet<ulong>(accountFolders.Select(f => f.FolderId));
                        }
                        else
                        {
                            this.includedFolderIds = new HashSet<ulong>() { folder.FolderId };
                        }
                    }
                }
            }

            /// <summary>
            /// Exclusion is checked first, then inclusion; messages are compared by folder id only.
            /// </summary>
            public bool PassesFilters(IMailMessageSummaryLight summary)
            {
                var passesFilter = true;
                if (this.excludedFolderIds != null)
                {
                    passesFilter = !this.excludedFolderIds.Contains(summary.FolderId);
                }
                else if (this.includedFolderIds != null)
                {
                    passesFilter = this.includedFolderIds.Contains(summary.FolderId);
                }

                return passesFilter;
            }
        }
    }
}
