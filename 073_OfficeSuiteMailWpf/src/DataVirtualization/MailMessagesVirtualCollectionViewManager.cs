/*
 * Keeps a sorted, virtualized list of mail message summaries in step with account storage events.
 * The constructor subscribes to account events and to the base list events, and Dispose must
 * detach the same set. Account deletions, creations, updates, index completions and rebuilds are
 * turned into primary sort keys and raised through RaiseItemDeleted, RaiseItemCreated and
 * RaiseItemUpdated. The handlers for the base item events keep summaryIdsMap current and add or
 * remove virtual items. LoadData fetches summary data for each account on the thread pool, then
 * wraps it in view models on the dispatcher thread.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using MailMessageSummary = OfficeSuite.Mail.Storage.Entities.MailMessageSummary;
using QuareFen.Telemetry;
using OfficeSuite.Mail.Common.Enums;
using OfficeSuite.Mail.Core;
using OfficeSuite.Mail.Core.EventArguments;
using OfficeSuite.Mail.Core.Messages;
using OfficeSuite.Mail.Storage.Entities;
using OfficeSuite.Mail.Wpf.Core;
using OfficeSuite.Mail.Wpf.ViewModels;
using OfficeSuite.Organizer.Common.Data;
using OfficeSuite.Organizer.Common.Interfaces;
using OfficeSuite.Organizer.Core;
using OfficeSuite.Organizer.Core.Data;
using OfficeSuite.Organizer.Core.Interfaces;
using OfficeSuite.Organizer.Core.Threading;
using OfficeSuite.Organizer.Wpf;
using OfficeSuite.Organizer.Wpf.Core;
using OfficeSuite.Organizer.Wpf.DataVirtualization;
using OfficeSuite.Organizer.Wpf.Interfaces;
using OfficeSuite.Organizer.Wpf.Services;
using OfficeSuite.Framework;
using Account = OfficeSuite.Organizer.Common.Data.Account;
using QueryOptions = OfficeSuite.Organizer.Wpf.Core.QueryOptions;
using SearchServiceQuery = OfficeSuite.Organizer.Core.SearchServiceQuery;

namespace OfficeSuite.Mail.Wpf.DataVirtualization
{
	public sealed class MailMessagesVirtualCollectionViewManager : VirtualCollectionViewManager<IMailMessageSummaryLight>, IMailMessageSource
	{
		/// <summary>
		/// Maps each list item id to the primary sort keys last recorded for it, so GetOldPrimary
		/// can find an item at its previous sorted position after a sort value changes. It is null
		/// until CreateSortedVirtualItemCollection runs, so every handler that touches it relies on
		/// that having happened first.
		/// </summary>
		private Dictionary<ListItemId, IComparable[]> summaryIdsMap;

		private readonly ITelemetry telemetry;

		private readonly MailMessageListItemViewModelFactory mailMessageViewModelFactory;

		private readonly IQueryBuilder queryBuilder;

		private readonly IQueryOptionsFilter<IMailMessageSummaryLight> queryOptionsFilter;

		private readonly IMailApplication application;

		public MailMessagesVirtualCollectionViewManager(ILogger logger, IMailApplication application, IDispatcher dispatcher, TitleDisplayMode titleDisplayMode, IThreadPoolDispatcher threadPoolDispatcher, ListQueryOptions options, Sort primarySort, Sort secondarySort, IQueryBuilder queryBuilder, IQueryOptionsFilter<IMailMessageSummaryLight> queryOptionsFilter, DateTime today, ITelemetry telemetry)
			: base(logger, dispatcher, threadPoolDispatcher, primarySort, secondarySort, options, today, true)
		{
			// These four subscriptions and the account subscriptions below are detached in the
			// same pattern in Dispose.
			base.ItemCreated += ListDataManager_ItemCreated;
			base.ItemUpdated += ListDataManager_ItemUpdated;
			base.ItemDeleted += ListDataManager_ItemDeleted;
			base.ItemDataUpdated += ListDataManager_ItemDataUpdated;
			mailMessageViewModelFactory = new MailMessageListItemViewModelFactory(logger, application, titleDisplayMode);
			this.queryBuilder = queryBuilder;
			this.queryOptionsFilter = queryOptionsFilter;
			this.telemetry = telemetry;
			this.application = application;
			application.MessageFlagsChanged += Application_MessageFlagsChanged;
			// Accounts that do not resolve to an IMailAccount are skipped; Dispose repeats this
			// lookup over options.Accounts to detach the same handlers.
			foreach (Account account in options.Accounts)
			{
				IMailAccount mailAccount = application.GetAccount<IMailAccount>(account);
				if (mailAccount != null)
				{
					mailAccount.MailMessagesDeleted += MailAccount_MailMessagesDeleted;
					mailAccount.MailMessagesCreated += MailAccount_MailMessagesCreated;
					mailAccount.MailMessagesUpdated += MailAccount_MailMessagesUpdated;
					mailAccount.MailMessagesIndexed += MailAccount_MailMessagesIndexed;
					mailAccount.MailMessagesRebuilt += MailAccount_MailMessagesRebuilt;
				}
			}
		}

		protected override void OnInitialized()
		{
		}

		protected override SortedVirtualItemCollection CreateSortedVirtualItemCollection(List<IComparable[]> comparables)
		{
			// The map is rebuilt from scratch with each new collection; Dictionary.Add throws if
			// two virtual items share a ListItemId.
			summaryIdsMap = new Dictionary<ListItemId, IComparable[]>();
			SortedVirtualItemCollection result = base.CreateSortedVirtualItemCollection(comparables);
			foreach (VirtualItem virtualItem in result)
			{
				summaryIdsMap.Add(virtualItem.ListItemId, virtualItem.PrimaryKeys);
			}
			return result;
		}

		/// <summary>
		/// When the item is not in the collection, it is added without data. When it is present and
		/// its data is loaded, both its keys and its data are replaced. When it is present but Data
		/// is still null, nothing changes.
		/// </summary>
		private void ListDataManager_ItemDataUpdated(object sender, VirtualItemDataUpdated e)
		{
			ListItemId itemId = base.GetId(e.PrimaryKeys, null);
			VirtualItem virtualItem = FindItem(e.Level, itemId, e.PrimaryKeys, null);
			if (virtualItem == null)
			{
				if (!summaryIdsMap.ContainsKey(itemId))
				{
					summaryIdsMap.Add(itemId, e.PrimaryKeys);
				}
				Add(new VirtualItem(e.Level, itemId, e.PrimaryKeys, null));
			}
			else if (virtualItem?.Data != null)
			{
				// Removing and then adding amounts to overwriting the stored keys with the new
				// ones.
				if (summaryIdsMap.ContainsKey(itemId))
				{
					summaryIdsMap.Remove(itemId);
				}
				summaryIdsMap.Add(itemId, e.PrimaryKeys);
				virtualItem.Data = e.Data;
			}
		}

		/// <summary>
		/// Message rows live at level 2, and GetMailMessageListItemViewModels and LoadData only
		/// handle that level.
		/// </summary>
		protected override int DefaultItemLevel => 2;

		private void ListDataManager_ItemCreated(object sender, (int itemLevel, IComparable[] primaryKeys, IComparable[] secondaryKeys, object data) e)
		{
			ListItemId itemId = base.GetId(e.primaryKeys, null);
			// If the id is already mapped, the first recorded keys are kept.
			if (!summaryIdsMap.ContainsKey(itemId))
			{
				summaryIdsMap.Add(itemId, e.primaryKeys);
			}
			Add(new VirtualItem(e.itemLevel, itemId, e.primaryKeys, null));
		}

		/// <summary>
		/// The map entry moves from the old id to the new id, and UpdateOrAddItem uses the old keys
		/// to locate the existing row. If the new id was already mapped, its earlier keys stay in
		/// place.
		/// </summary>
		private void ListDataManager_ItemUpdated(object sender, VirtualItemUpdated e)
		{
			ListItemId oldItemId = base.GetId(e.OldPrimaryKeys, null);
			if (summaryIdsMap.ContainsKey(oldItemId))
			{
				summaryIdsMap.Remove(oldItemId);
			}
			ListItemId itemId = base.GetId(e.NewPrimaryKeys, null);
			if (!summaryIdsMap.ContainsKey(itemId))
			{
				summaryIdsMap.Add(itemId, e.NewPrimaryKeys);
			}
			UpdateOrAddItem(e.Level, oldItemId, e.OldPrimaryKeys, null, e.NewPrimaryKeys, null);
		}

		private void ListDataManager_ItemDeleted(object sender, (int level, IComparable[] primaryKeys, IComparable[] secondaryKeys) e)
		{
			ListItemId itemId = base.GetId(e.primaryKeys, null);
			// Dictionary.Remove returns false for a missing key instead of throwing.
			summaryIdsMap.Remove(itemId);
			Remove(new VirtualItem(e.level, itemId, e.primaryKeys, null));
		}

		/// <summary>
		/// The sort key array must end with the ListItemId. For example, keys [date, id] yield the
		/// id, and any other last element makes the cast throw InvalidCastException.
		/// </summary>
		protected override ListItemId GetId(IComparable[] comparables)
		{
			return (ListItemId)comparables.Last();
		}

		public override void LoadItemsData(IEnumerable<VirtualItem> items)
		{
			LoadData(items);
		}

		/// <summary>
		/// The list is flat, so no item has a parent.
		/// </summary>
		public override VirtualItem FindParent(VirtualItem virtualItem)
		{
			return null;
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				base.ItemCreated -= ListDataManager_ItemCreated;
				base.ItemUpdated -= ListDataManager_ItemUpdated;
				base.ItemDeleted -= ListDataManager_ItemDeleted;
				base.ItemDataUpdated -= ListDataManager_ItemDataUpdated;
				application.MessageFlagsChanged -= Application_MessageFlagsChanged;
				foreach (Account account in options.Accounts)
				{
					IMailAccount mailAccount = application.GetAccount<IMailAccount>(account);
					if (mailAccount != null)
					{
						mailAccount.MailMessagesDeleted -= MailAccount_MailMessagesDeleted;
						mailAccount.MailMessagesCreated -= MailAccount_MailMessagesCreated;
						mailAccount.MailMessagesUpdated -= MailAccount_MailMessagesUpdated;
						mailAccount.MailMessagesIndexed -= MailAccount_MailMessagesIndexed;
						mailAccount.MailMessagesRebuilt -= MailAccount_MailMessagesRebuilt;
					}
				}
				base.Dispose(disposing);
			}
		}

		/// <summary>
		/// This blocks on Result. That does not deadlock on the dispatcher thread because
		/// GetMailMessageSummariesAsync resumes with ConfigureAwait(false) after its first await.
		/// </summary>
		public IEnumerable<IMailMessageSummaryLight> GetMailMessageSummaries(IEnumerable<VirtualItem> virtualItems)
		{
			dispatcher.VerifyAccess();
			return GetMailMessageSummariesAsync(virtualItems).Result.Values;
		}

		/// <summary>
		/// As an iterator, this runs VerifyAccess only when enumeration starts, not when the method
		/// is called. A level-2 item whose data is not yet loaded yields null.
		/// </summary>
		public IEnumerable<MailListItemViewModel> GetMailMessageListItemViewModels(IEnumerable<VirtualItem> virtualItems)
		{
			dispatcher.VerifyAccess();
			foreach (VirtualItem virtualItem in virtualItems)
			{
				if (virtualItem.Level == 2)
				{
					yield return (MailMessageListItemViewModel)virtualItem.Data;
				}
			}
		}

		private void Application_MessageFlagsChanged(object sender, AccountMessageFlagsChangedEventArgs e)
		{
		}

		/// <summary>
		/// If the sender is not an IMailAccount, the resulting NullReferenceException is caught and
		/// logged like any other error.
		/// </summary>
		private void MailAccount_MailMessagesDeleted(object sender, MailMessagesDeleted e)
		{
			try
			{
				MailMessageDeletedHandler((sender as IMailAccount).Account, e.Messages);
			}
			catch (Exception thrownException)
			{
				logger.LogError(thrownException);
			}
		}

		private void MailMessageDeletedHandler(Account account, IEnumerable<IMailMessageSummaryLight> messages)
		{
			foreach (IMailMessageSummaryLight item in messages)
			{
				// The keys come from the current sort properties, so they end with the id that
				// GetId reads back.
				IComparable[] comparables = ListDataManagerHelper.GetComparables(base.PrimarySort.SortProperties, item);
				RaiseItemDeleted(this, (itemLevel: 2, primaryKeys: comparables, secondaryKeys: null));
			}
		}

		/// <summary>
		/// As an async void handler, it must catch everything itself; cancellation is ignored on
		/// purpose and other errors are only logged.
		/// </summary>
		private async void MailAccount_MailMessagesCreated(object sender, MailMessagesCreated e)
		{
			try
			{
				await MailMessageCreatedHandler((sender as IMailAccount).Account, e.Messages).ConfigureAwait(true);
			}
			catch (OperationCanceledException)
			{
			}
			catch (Exception thrownException)
			{
				logger.LogError(thrownException);
			}
		}

		private async Task MailMessageCreatedHandler(Account account, IEnumerable<IMailMessageSummaryLight> messages)
		{
			// Only messages that pass the current list filter are raised as created.
			messages = await FilterItemsAsync(account, messages, true).ConfigureAwait(true);
			foreach (IMailMessageSummaryLight message in messages)
			{
				IComparable[] comparables = ListDataManagerHelper.GetComparables(base.PrimarySort.SortProperties, message);
				RaiseItemCreated(this, (itemLevel: 2, primaryKeys: comparables, secondaryKeys: null, data: null));
			}
		}

		private async void MailAccount_MailMessagesUpdated(object sender, MailMessagesModifications e)
		{
			try
			{
				// Filter columns are included only when at least one modification touches the
				// ModifiedFlagsBits column.
				await MailMessageUpdatedHandler((sender as IMailAccount).Account, e.Items, e.AnyHasColumn(MailMessageSummaryColumn.ModifiedFlagsBits)).ConfigureAwait(true);
			}
			catch (OperationCanceledException)
			{
			}
			catch (Exception thrownException)
			{
				logger.LogError(thrownException);
			}
		}

		private async Task MailMessageUpdatedHandler(Account account, IReadOnlyList<MailMessageSummary> messages, bool includeFilterColumns)
		{
			if (!messages.Any())
			{
				return;
			}
			IEnumerable<MailMessageSummary> deletedMessages = messages.Where((MailMessageSummary m) => m.CombinedFlags.HasFlag(MailMessageFlags.Deleted));
			if (deletedMessages.Any())
			{
				// Only the deleted subset is passed here, so only those messages raise a delete.
				// The other messages stay in the list and are handled by the update path below.
				MailMessageDeletedHandler(account, deletedMessages);
			}
			// If every message was deleted, nothing is left to update.
			if (!messages.Except(deletedMessages).Any())
			{
				return;
			}
			IEnumerable<IMailMessageSummaryLight> filteredMessages = await FilterItemsAsync(account, messages, includeFilterColumns).ConfigureAwait(true);
			foreach (IMailMessageSummaryLight message in filteredMessages)
			{
				// The old keys come from the map, so a message whose sort value changed, such as a
				// new date in a date-sorted list, is found at its old position before it moves.
				IComparable[] oldPrimaryKeys = GetOldPrimary(message);
				IComparable[] primaryKeys = ListDataManagerHelper.GetComparables(base.PrimarySort.SortProperties, message);
				MailMessageListItemViewModel mailMessageViewModel = mailMessageViewModelFactory.Create(message);
				// Each raised update carries a freshly built view model for the message.
				RaiseItemUpdated(2, primaryKeys, oldPrimaryKeys, null, null, mailMessageViewModel, true);
			}
			// Messages that no longer pass the filter are removed from the list. For example, in a
			// list filtered to unread mail, a message that becomes read drops out of
			// filteredMessages and is raised as deleted.
			List<ulong> filteredIds = filteredMessages.Select((IMailMessageSummaryLight y) => y.Id).ToList();
			MailMessageDeletedHandler(account, messages.Where((MailMessageSummary x) => !filteredIds.Contains(x.Id)));
		}

		private async void MailAccount_MailMessagesIndexed(object sender, MailMessagesIndexed e)
		{
			// Index results only matter while a search is active, and newly indexed matches are
			// then added as created items.
			if (string.IsNullOrEmpty(options.SearchText))
			{
				return;
			}
			try
			{
				await MailMessageCreatedHandler((sender as IMailAccount).Account, e.Messages).ConfigureAwait(true);
			}
			catch (OperationCanceledException)
			{
			}
			catch (Exception thrownException)
			{
				logger.LogError(thrownException);
				// Unlike the other account handlers, this one also reports the exception to
				// telemetry.
				telemetry.SendException(thrownException, false);
			}
		}

		private async void MailAccount_MailMessagesRebuilt(object sender, MailMessagesRebuilt e)
		{
			try
			{
				// A rebuild is handled like an update but without filter columns.
				await MailMessageUpdatedHandler((sender as IMailAccount).Account, e.Messages, includeFilterColumns: false).ConfigureAwait(true);
			}
			catch (OperationCanceledException)
			{
			}
			catch (Exception thrownException)
			{
				logger.LogError(thrownException);
			}
		}

		protected override IEnumerable<IMailMessageSummaryLight> ExecuteFilterAsync(IEnumerable<IMailMessageSummaryLight> entities, QueryOptions queryOptions, bool includeFilterColumns)
		{
			return queryOptionsFilter.Filter(entities, queryOptions, includeFilterColumns);
		}

		protected override IAccount GetAccount(Account account)
		{
			return application.GetAccount<IMailAccount>(account);
		}

		/// <summary>
		/// The ulong id is narrowed to int here; GetOldPrimary builds its lookup key the same way,
		/// so the ids match.
		/// </summary>
		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		private ListItemId CreateAccountItem(Account account, ulong id)
		{
			return new ListItemId(account, (int)id);
		}

		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		protected override ListItemId CreateAccountItem(Account account, IMailMessageSummaryLight entity)
		{
			return CreateAccountItem(account, entity.Id);
		}

		protected override Task<IEnumerable<ListItemId>> GetItemIdsMatchingSearchAsync(IAccount account, ListQueryOptions listQueryOptions)
		{
			// Only the first search query's SQL is used, and an empty string stands in when there
			// are no queries.
			string sqlQuery = listQueryOptions.SearchQueries.FirstOrDefault()?.SqlQuery ?? string.Empty;
			return account.Search.SearchAsync(new SearchServiceQuery(listQueryOptions.SearchText, sqlQuery, options.Parameters), listQueryOptions.SearchLogicalOperator, CreateAccountItem);
		}

		protected override IEnumerable<ListItemId> SatisfiesSearch(IAccount account, IReadOnlyList<ListItemId> itemIds, ListQueryOptions options)
		{
			string sqlQuery = options.SearchQueries.FirstOrDefault()?.SqlQuery ?? string.Empty;
			return account.Search.SatisfiesSearch(itemIds, new SearchServiceQuery(options.SearchText, sqlQuery, options.Parameters), options.SearchLogicalOperator, CreateAccountItem);
		}

		protected override List<IComparable[]> LoadItems(IAccount account, QueryOptions queryOptions)
		{
			// The storage query returns one sort key array per matching message.
			string whereQuery = queryBuilder.BuildWhere(queryOptions, true);
			return (account as IMailAccount).MailMessages.GetMailMessageSummaries(base.PrimarySort.SortProperties, whereQuery);
		}

		public override void LoadData(IEnumerable<VirtualItem> items)
		{
			IEnumerable<IGrouping<int, VirtualItem>> itemsGroupedByLevel = items.GroupBy((VirtualItem item) => item.Level);
			Task<Dictionary<ListItemId, IMailMessageSummaryLight>> messageSummariesTask = null;
			List<Task> tasks = new List<Task>();
			foreach (IGrouping<int, VirtualItem> levelGroup in itemsGroupedByLevel)
			{
				// Only the level-2 group is fetched; items at other levels start no task.
				if (levelGroup.Key == 2)
				{
					messageSummariesTask = GetMailMessageSummariesAsync(levelGroup);
					tasks.Add(messageSummariesTask);
				}
			}
			// This blocks the caller until the fetch finishes, and the following check then
			// requires the dispatcher thread before data is assigned.
			Task.WaitAll(tasks.ToArray());
			dispatcher.VerifyAccess();
			if (messageSummariesTask == null)
			{
				return;
			}
			Dictionary<ListItemId, IMailMessageSummaryLight> messageSummaries = messageSummariesTask.GetAwaiter().GetResult();
			foreach (VirtualItem item in items)
			{
				// An item with no returned summary, for example a message that no longer exists in
				// storage, gets no data. Its removal is queued to run later on the dispatcher
				// instead of inside this loop.
				if (messageSummaries.ContainsKey(item.ListItemId))
				{
					item.Data = mailMessageViewModelFactory.Create(messageSummaries[item.ListItemId]);
					OnMessageLoaded(item);
				}
				else
				{
					dispatcher.InvokeAsync(delegate
					{
						RaiseItemDeleted(this, item);
					});
				}
			}
		}

		private void OnMessageLoaded(VirtualItem item)
		{
		}

		private async Task<Dictionary<ListItemId, IMailMessageSummaryLight>> GetMailMessageSummariesAsync(IEnumerable<VirtualItem> items)
		{
			dispatcher.VerifyAccess();
			List<Task<Dictionary<ListItemId, IMailMessageSummaryLight>>> tasks = new List<Task<Dictionary<ListItemId, IMailMessageSummaryLight>>>();
			// Items are grouped by account, and each group is fetched in its own Task.Run. For
			// example, three items from account A and two from B give two tasks.
			using (IEnumerator<IGrouping<Account, VirtualItem>> enumerator = items.GroupBy((VirtualItem g) => g.ListItemId.Account).GetEnumerator())
			{
				while (enumerator.MoveNext())
				{
					IGrouping<Account, VirtualItem> accountGroup = enumerator.Current;
					// accountGroup is declared inside the loop, so each lambda captures its own
					// group.
					tasks.Add(Task.Run(() => GetMailMessageSummariesInternal(accountGroup.Key, from x in accountGroup
						select (ulong)x.ListItemId.Id)));
				}
			}
			await Task.WhenAll(tasks).ConfigureAwait(continueOnCapturedContext: false);
			// Merging with ToDictionary would throw on a duplicate key; ids carry their account,
			// so keys from different groups stay distinct.
			return tasks.SelectMany((Task<Dictionary<ListItemId, IMailMessageSummaryLight>> x) => x.Result).ToDictionary((KeyValuePair<ListItemId, IMailMessageSummaryLight> x) => x.Key, (KeyValuePair<ListItemId, IMailMessageSummaryLight> x) => x.Value);
		}

		private Dictionary<ListItemId, IMailMessageSummaryLight> GetMailMessageSummariesInternal(Account account, IEnumerable<ulong> messageIds)
		{
			Dictionary<ListItemId, IMailMessageSummaryLight> result = null;
			IMailAccount mailAccount = application.GetAccount<IMailAccount>(account);
			if (mailAccount != null)
			{
				List<ulong> ids = messageIds.ToList();
				result = mailAccount.MailMessages.GetMailMessageSummariesData(ids);
			}
			// An account that does not resolve yields an empty dictionary, so LoadData treats all
			// of its items as missing.
			return result ?? new Dictionary<ListItemId, IMailMessageSummaryLight>();
		}

		private IComparable[] GetOldPrimary(IMailMessageSummaryLight message)
		{
			// When the map has no entry, the current keys are used, which makes the old and new
			// keys identical.
			if (!summaryIdsMap.TryGetValue(new ListItemId(message.Account, (int)message.Id), out IComparable[] oldPrimary))
			{
				oldPrimary = ListDataManagerHelper.GetComparables(base.PrimarySort.SortProperties, message);
			}
			return oldPrimary;
		}
	}
}
