/*
 * Presents a mail message list, loaded asynchronously through a data loader, as a sorted WPF
 * collection view with a tracked current item. Load subscribes to a change notifier, awaits the
 * loader, builds an id-keyed ordered store, replays any notifications that arrived before loading
 * finished, picks the current item and raises a Reset. After that, add, remove and update
 * notifications are handled on the dispatcher thread. Each item is placed or found by binary
 * search with the loader's comparer, and inserts and removals raise Add or Remove events while
 * shifting the current position so the same item stays current. Sorting, filtering and grouping
 * through the view itself are not offered; on updates, whether an item belongs is decided by the
 * loader's filter and search functions.
 */
using GalreRex.Framework;
using GalreRex.Framework.Wpf.DataVirtualization;
using GalreRex.Mail.Core;
using GalreRex.Mail.Storage.Entities;
using GalreRex.Organizer.Common.DataTransfer;
using GalreRex.Organizer.Wpf.DataVirtualization;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Globalization;
using System.Threading.Tasks;
using System.Windows;

namespace GalreRex.Mail.Wpf.DataVirtualization
{
	/// <summary>
	/// Subclasses supply UpdateItem to merge a changed item into the instance already held. T
	/// exposes an Id, which keys the store, while an item's position comes from the loader's
	/// comparer, so every binary search here assumes the store is kept in that comparer's order.
	/// </summary>
	public abstract class OrderedCollectionView<T> : IDisposable, IList<T>, INotifyPropertyChanged, INotifyCollectionChanged, ICollectionView, ICollectionViewFactory where T : class, IHasIdentity
	{
		private const string CountString = "Count";
		protected const string IndexerName = "Item[]";

		/// <summary>
		/// Shared immutable event-args instances, reused for every Reset and current-state property
		/// notification instead of allocating one per raise.
		/// </summary>
		private static readonly NotifyCollectionChangedEventArgs collectionReset = new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset);
		private static readonly PropertyChangedEventArgs culturePropertyChanged = new PropertyChangedEventArgs("Culture");
		private static readonly PropertyChangedEventArgs isCurrentBeforeFirstChanged = new PropertyChangedEventArgs("IsCurrentBeforeFirst");
		private static readonly PropertyChangedEventArgs isCurrentAfterLastChanged = new PropertyChangedEventArgs("IsCurrentAfterLast");
		private static readonly PropertyChangedEventArgs currentPositionChanged = new PropertyChangedEventArgs("CurrentPosition");
		private static readonly PropertyChangedEventArgs currentItemChanged = new PropertyChangedEventArgs("CurrentItem");

		/// <summary>
		/// Starts at -1 with isCurrentBeforeFirst true, which is the state of an empty view with
		/// nothing current.
		/// </summary>
		private int currentPosition = -1;
		private CultureInfo cultureInfo;
		private T currentItem;
		private readonly AtomicBoolean firstDataBatchIndicator = new AtomicBoolean(true);
		private readonly IDataChangeNotifier<T> dataChangeNotifier;
		private readonly IDataLoader<T, IMailMessageSummaryLight> dataLoader;
		private int deferRefreshCount;
		private bool isCurrentAfterLast;
		private bool isCurrentBeforeFirst = true;
		/// <summary>
		/// Set by Load when the current item came from LoadOptions rather than defaulting to the
		/// first item.
		/// </summary>
		private readonly AtomicBoolean isCurrentSelectedDuringLoad = new AtomicBoolean(false);
		private readonly AtomicBoolean isLoading = new AtomicBoolean(false);
		/// <summary>
		/// Null until the first Load finishes; Count reports 0 meanwhile.
		/// </summary>
		private OrderedDictionary<long, T> list;
		/// <summary>
		/// False until Load has built the store. While it is false, change notifications are queued
		/// in deferredEventsQueue instead of being applied.
		/// </summary>
		private bool loaded;
		private readonly ILogger logger;
		private bool needsRefresh;
		private readonly Func<string, PerformanceMonitor> performanceMonitor;
		private readonly Queue<Action> deferredEventsQueue = new Queue<Action>();
		/// <summary>
		/// Called from DataUpdateHandler when an item already in the view changes and still passes
		/// filter and search; listItem is the held instance and updatedItem the incoming one.
		/// </summary>
		protected abstract void UpdateItem(T listItem, T updatedItem);

		public OrderedCollectionView(ILogger logger,
			IDataLoader<T, IMailMessageSummaryLight> dataLoader,
			IDataChangeNotifier<T> dataChangeNotifier,
			Func<string, PerformanceMonitor> performanceMonitor)
		{
			this.logger = logger;
			this.dataLoader = dataLoader;
			this.dataChangeNotifier = dataChangeNotifier;
			this.performanceMonitor = performanceMonitor;
		}

		public int Version { get; set; }
		public IEnumerable SourceCollection => this;

		object CurrentItem
		{
			get
			{
				ThrowIfDeferred();
				return currentItem;
			}
		}

		int CurrentPosition
		{
			get
			{
				ThrowIfDeferred();
				return currentPosition;
			}
		}

		/// <summary>
		/// Counts nested DeferRefresh scopes. While the count is above zero, CurrentItem,
		/// CurrentPosition and the move methods throw.
		/// </summary>
		bool IsRefreshDeferred => deferRefreshCount > 0;

		ICollectionView ICollectionViewFactory.CreateView()
		{
			return this;
		}

		#region IEnuemrable

		/// <summary>
		/// Indexes from 0 and rereads Count on each step, so the sequence reflects the list at the
		/// moment each element is fetched.
		/// </summary>
		public IEnumerator<T> GetEnumerator()
		{
			for (int i = 0; i < Count; i++)
			{
				yield return this[i];
			}
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			for (int i = 0; i < Count; i++)
			{
				yield return this[i];
			}
		}

		#endregion

		#region Events

		event NotifyCollectionChangedEventHandler INotifyCollectionChanged.CollectionChanged
		{
			add
			{
				CollectionChanged += value;
			}

			remove
			{
				CollectionChanged -= value;
			}
		}

		event PropertyChangedEventHandler INotifyPropertyChanged.PropertyChanged
		{
			add
			{
				PropertyChanged += value;
			}

			remove
			{
				PropertyChanged -= value;
			}
		}

		public event CurrentChangingEventHandler CurrentChanging;

		public event EventHandler CurrentChanged;

		private event NotifyCollectionChangedEventHandler CollectionChanged;

		private event PropertyChangedEventHandler PropertyChanged;

		#endregion

		#region ICollection

		public int Count => list?.Count ?? 0;
		public bool IsReadOnly => true;

		public T this[int index]
		{
			get => list[index];
			set => throw new NotSupportedException();
		}

		/// <summary>
		/// A missing item gives -1.
		/// </summary>
		public int IndexOf(T item)
		{
			// BinarySearch can return any negative value for a missing item, so every negative
			// result is folded into -1.
			int index = BinarySearch(item);
			return index >= 0 ? index : -1;
		}

		/// <summary>
		/// Locates the item by the loader's comparer, not by Id. A negative result is the bitwise
		/// complement of the insertion point, which AddItem relies on.
		/// </summary>
		protected int BinarySearch(T item)
		{
			return list.BinarySearch(item, dataLoader.Comparer);
		}

		/// <summary>
		/// Edits the store directly: no notifications are raised and the current position is not
		/// adjusted, unlike AddItem and RemoveItem with raiseEvents.
		/// </summary>
		public void Insert(int index, T item)
		{
			list.Insert(index, item);
		}

		public void RemoveAt(int index)
		{
			list.RemoveAt(index);
		}

		public void Add(T item)
		{
			throw new NotImplementedException();
		}

		public void Clear()
		{
			throw new NotImplementedException();
		}

		public bool Contains(T item)
		{
			// Our list will generally be sorted, and we don't want to do a linear search
			// because we might realistically have tens of thousands of items.
			return list.BinarySearch(item, dataLoader.Comparer) >= 0;
		}

		public void CopyTo(T[] array, int arrayIndex)
		{
			throw new NotImplementedException();
		}

		public bool Remove(T item)
		{
			throw new NotImplementedException();
		}

		#endregion

		#region ICollectionView
		#region ICollectionView properties

		public Predicate<object> Filter { get => null; set => throw new NotImplementedException(); }

		public bool CanFilter => false;

		public SortDescriptionCollection SortDescriptions => null;

		public bool CanSort => false;

		public bool CanGroup => false;

		public ObservableCollection<GroupDescription> GroupDescriptions => null;

		public ReadOnlyObservableCollection<object> Groups => null;

		// Public facing properties
		public bool IsEmpty => Count == 0;

		object ICollectionView.CurrentItem => CurrentItem;

		int ICollectionView.CurrentPosition => CurrentPosition;

		public bool IsCurrentAfterLast => throw new NotImplementedException();

		public bool IsCurrentBeforeFirst => throw new NotImplementedException();

		CultureInfo ICollectionView.Culture
		{
			get
			{
				return cultureInfo;
			}

			set
			{
				// A null culture is rejected, and an unchanged culture raises no Culture
				// notification.
				if (value == null)
				{
					throw new ArgumentNullException("value");
				}

				if (cultureInfo != value)
				{
					cultureInfo = value;
					OnPropertyChanged(culturePropertyChanged);
				}
			}
		}

		#endregion

		#region ICollectionView methods

		public bool Contains(object item)
		{
			bool retVal = false;

			if (item != null)
			{
				T tItem = item as T;

				if (tItem != null)
				{
					// Our list will generally be sorted, and we don't want to do a linear search
					// because we might realistically have tens of thousands of items.
					retVal = list.BinarySearch(tItem, dataLoader.Comparer) >= 0;
				}
			}

			return retVal;
		}

		public void Refresh()
		{
			// Even when deferred, we raise Reset.  This may not be desirable in all cases.
			// Open question.
			OnCollectionReset();
		}

		/// <summary>
		/// Each call must be matched by disposing the returned object, which decrements the count.
		/// Nested scopes end only when the last one is disposed.
		/// </summary>
		IDisposable ICollectionView.DeferRefresh()
		{
			deferRefreshCount++;
			return new RefreshDeferrer(this);
		}

		IEnumerable ICollectionView.SourceCollection => this;

		bool ICollectionView.MoveCurrentTo(object item)
		{
			ThrowIfDeferred();

			T tItem = item as T;
			// A missing item yields -1, which moves current before the first item.
			int index = IndexOf(tItem);

			return MoveCurrentToPosition(index);
		}

		bool ICollectionView.MoveCurrentToFirst()
		{
			ThrowIfDeferred();

			return MoveCurrentToPosition(0);
		}

		bool ICollectionView.MoveCurrentToLast()
		{
			ThrowIfDeferred();

			// On an empty view this targets position -1, before the first item, and returns false.
			return MoveCurrentToPosition(Count - 1);
		}

		bool ICollectionView.MoveCurrentToNext()
		{
			return MoveCurrentToNext();
		}

		bool ICollectionView.MoveCurrentToPosition(int position)
		{
			return MoveCurrentToPosition(position);
		}

		bool ICollectionView.MoveCurrentToPrevious()
		{
			ThrowIfDeferred();

			int nextIndex = currentPosition - 1;
			// We should be able to move one item previous of the first index for Index = -1
			return nextIndex >= -1 && MoveCurrentToPosition(nextIndex);
		}
		#endregion
		#endregion

		/// <summary>
		/// For each incoming item, presence is checked by Id and membership by both the loader's
		/// filter and its search. An item that passes is updated in place or added; a held item
		/// that fails is removed. Example: a held item whose update no longer matches the search is
		/// routed through DataRemovedHandler.
		/// </summary>
		private void DataUpdateHandler(DataItemsEventArgs<T> e)
		{
			foreach (var dataItem in e.DataItems)
			{
				var mailMessageSummary = dataItem as IMailMessageSummaryLight;
				var applyFilter = dataLoader.FilterFunc.Invoke(mailMessageSummary) && dataLoader.SearchFunc.Invoke(mailMessageSummary);

				// Removal and addition here go through the same single-item handlers as the
				// notifier's own events, so current-position adjustment and notifications are
				// handled in one place.
				if (list.ContainsKey(dataItem.Id))
				{
					var tListItem = list[dataItem.Id];
					if (applyFilter)
					{
						UpdateItem(tListItem, dataItem);
					}
					else
					{
						DataItemsEventArgs<T> removeEventArgs = new DataItemsEventArgs<T>
						{
							DataItems = new[] { tListItem }
						};

						DataRemovedHandler(removeEventArgs);
					}
				}
				else if (applyFilter)
				{
					DataItemsEventArgs<T> addEventArgs = new DataItemsEventArgs<T>
					{
						DataItems = new[] { dataItem }
					};

					DataAddedHandler(addEventArgs);
				}
			}
		}

		private void DataChangeNotifier_DataUpdated(object sender, DataItemsEventArgs<T> e)
		{
			// Throws unless called on the application's dispatcher thread, since the store and the
			// events it raises are used without locking.
			Application.Current.Dispatcher.VerifyAccess();

			HandleOrDefer(() => DataUpdateHandler(e));
		}

		private void DataChangeNotifier_DataRemoved(object sender, DataItemsEventArgs<T> e)
		{
			Application.Current.Dispatcher.VerifyAccess();

			HandleOrDefer(() => DataRemovedHandler(e));
		}

		/// <summary>
		/// Returns the index the item was removed from. When the comparer finds no match, it
		/// returns a negative value and nothing changes.
		/// </summary>
		private int RemoveItem(T item)
		{
			int retVal = BinarySearch(item);

			if (retVal >= 0)
			{
				RemoveItemInternal(retVal, true);
			}

			return retVal;
		}

		/// <summary>
		/// Removes by position. With raiseEvents it shifts the current position and raises Count,
		/// Item[] and a Remove carrying the removed item and its old index. Because it reads
		/// CurrentPosition, it throws while a refresh is deferred.
		/// </summary>
		private T RemoveItemInternal(int index, bool raiseEvents)
		{
			T retVal = list[index];

			// Remove item from list of messages
			list.RemoveAt(index);

			if (raiseEvents)
			{
				// Fix the indexes
				// Raise events
				// Handle current

				if (CurrentPosition >= index)
				{
					if (list.Count > 0)
					{
						// When the current item is at or after the removed index, current moves
						// back one. Example: current at 5 and index 3 removed gives 4, the same
						// item; removing 5 itself gives 4, the previous item; current at 0 with 0
						// removed stays 0 on the item that moved up.
						int newIndex = CurrentPosition > 0 ? CurrentPosition - 1 : 0;
						SetCurrent(list[newIndex], newIndex);
					}
					else
					{
						// Nothing is left, so current goes before the first item.
						SetCurrent(null, -1);
					}
				}

				// The Count and indexer notifications are raised before the collection event.
				this.OnPropertyChanged(CountString);
				this.OnPropertyChanged("Item[]");
				this.OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Remove, retVal, index));
			}

			return retVal;
		}

		private void AddItemInternal(T item, int index, bool raiseEvents)
		{
			// Add item to list of messages
			list.Insert(index, item);

			if (raiseEvents)
			{
				// Fix the indexes
				// Raise events
				// Handle current
				if (CurrentPosition >= index)
				{
					// A current position at or after the insertion point shifts up one so the same
					// item stays current. Example: current 2 with an insert at 1 becomes 3; with
					// nothing current (-1), no shift happens.
					int newIndex = CurrentPosition + 1;
					SetCurrent(list[newIndex], newIndex);
				}

				this.OnPropertyChanged(CountString);
				this.OnPropertyChanged("Item[]");

				this.OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, item, index));
			}
		}

		protected T RemoveItem(int index, bool raiseEvents)
		{
			return RemoveItemInternal(index, raiseEvents);
		}

		protected void AddItem(int index, T item, bool raiseEvents)
		{
			AddItemInternal(item, index, raiseEvents);
		}

		private void DataRemovedHandler(DataItemsEventArgs<T> e)
		{
			// Save the current item and index before we remove anything
			int index = CurrentPosition;
			object item = CurrentItem;

			// Items the comparer cannot find are ignored.
			foreach (var dataItem in e.DataItems)
			{
				RemoveItem(dataItem);
			}
		}

		private void DataChangeNotifier_DataAdded(object sender, DataItemsEventArgs<T> e)
		{
			Application.Current.Dispatcher.VerifyAccess();

			HandleOrDefer(() => DataAddedHandler(e));
		}

		/// <summary>
		/// An item the comparer already finds is left as it is; only a missing item is inserted, at
		/// its sorted position.
		/// </summary>
		private bool AddItem(T item)
		{
			int index = BinarySearch(item);

			// Find the new indexes for the new messages
			if (index < 0)
			{
				// Example: a search result of -4 complements to 3, the index where the item keeps
				// the order.
				index = ~index;

				AddItemInternal(item, index, true);
			}

			// Returns true if the item was added, false if we are updating
			return index < 0;
		}

		private void DataAddedHandler(DataItemsEventArgs<T> dataItemsEventArgs)
		{
			foreach (var dataItem in dataItemsEventArgs.DataItems)
			{
				AddItem(dataItem);
			}
		}

		/// <summary>
		/// Can be called again to reload. Handlers are removed before being added so each stays
		/// attached once, and the store is rebuilt from the loader's result.
		/// </summary>
		public async Task Load(LoadOptions loadOptions)
		{
			bool currentWasSet = false;

			// Unregister
			dataChangeNotifier.DataAdded -= DataChangeNotifier_DataAdded;
			dataChangeNotifier.DataRemoved -= DataChangeNotifier_DataRemoved;
			dataChangeNotifier.DataUpdated -= DataChangeNotifier_DataUpdated;

			// Re-listen
			dataChangeNotifier.DataAdded += DataChangeNotifier_DataAdded;
			dataChangeNotifier.DataRemoved += DataChangeNotifier_DataRemoved;
			dataChangeNotifier.DataUpdated += DataChangeNotifier_DataUpdated;

			// The monitor scope covers the await, building the store and replaying the queued
			// notifications.
			using (PerformanceMonitor performanceMonitor = this.performanceMonitor("OrderedCollectionView data load"))
			{
				// Load our data
				var dataItems = await dataLoader.Load();
				list = new OrderedDictionary<long, T>(dataItems, item => item.Id);

				loaded = true;
				// Queued notifications run in arrival order against the new store, before the
				// current item is chosen and before the Reset.
				ExecuteDeferredEvents();
			}

			// Select our item from load options
			if (loadOptions.CurrentItemId.HasValue)
			{
				// The requested Id may be absent from the store, in which case the first item is
				// made current below.
				T item = default(T);

				if (list.ContainsKey(loadOptions.CurrentItemId.Value))
				{
					item = list[loadOptions.CurrentItemId.Value];
				}

				if (item != null)
				{
					// The dictionary lookup gives the item, but its position must still come from
					// a comparer search.
					int index = this.BinarySearch(item);
					if (index >= 0)
					{
						isCurrentSelectedDuringLoad.SetValue(true);
						this.SetCurrent(item, index);
						currentWasSet = true;
					}
				}
			}

			// The default behaviour here is to make the first item current as we previously
			// did in initial load.
			if (!currentWasSet && this.Count > 0)
			{
				this.SetCurrent(this[0], 0);
			}

			// A single Reset tells listeners to re-read the whole view, including changes from
			// replayed notifications.
			this.OnCollectionReset();
		}

		#region Loading
		public void RetryLoading()
		{
			throw new NotImplementedException();
		}
		#endregion

		/// <summary>
		/// Guards the members that expose or change current state while DeferRefresh scopes are
		/// open.
		/// </summary>
		private void ThrowIfDeferred()
		{
			if (IsRefreshDeferred)
			{
				throw new Exception("Can't do this while CollectionView refresh is deferred.");
			}
		}

		/// <summary>
		/// Records a pending refresh while deferred; EndDeferRefresh performs it when the last
		/// scope closes.
		/// </summary>
		private void RefreshOrDefer()
		{
			if (IsRefreshDeferred)
			{
				needsRefresh = true;
			}
			else
			{
				Refresh();
			}
		}

		/// <summary>
		/// Decrements first, so only the closing of the outermost scope can trigger the refresh.
		/// </summary>
		private void EndDeferRefresh()
		{
			if ((--deferRefreshCount) == 0 && needsRefresh)
			{
				needsRefresh = false;
				Refresh();
			}
		}

		protected virtual void OnPropertyChanged(PropertyChangedEventArgs e)
		{
			if (PropertyChanged != null)
			{
				PropertyChanged(this, e);
			}
		}

		protected virtual void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
		{
			if (CollectionChanged != null)
			{
				CollectionChanged(this, e);
			}
		}

		private void OnCollectionReset()
		{
			OnCollectionChanged(collectionReset);
		}

		protected void OnPropertyChanged(string propertyName)
		{
			OnPropertyChanged(new PropertyChangedEventArgs(propertyName));
		}

		/// <summary>
		/// Updates all current-state fields first and only then raises notifications, so handlers
		/// see a consistent state. Item changes are detected by reference comparison.
		/// </summary>
		protected void SetCurrent(T newItem, int newPosition)
		{
			// Save old CurrentState
			bool wasBeforeFirst = isCurrentBeforeFirst;
			bool wasAfterLast = isCurrentAfterLast;
			T oldItem = currentItem;
			int oldPosition = currentPosition;

			// Set new CurrentState
			isCurrentBeforeFirst = newPosition < 0;
			// Positions -1 and Count are the out-of-range markers; any position at or past Count
			// counts as after last.
			isCurrentAfterLast = newPosition >= this.Count;
			currentItem = newItem;
			currentPosition = newPosition;

			// Raise events
			if (oldItem != currentItem)
			{
				// CurrentChanged fires before the property notifications, and only when the item
				// reference differs. Moving the same item to a new position raises CurrentPosition
				// alone.
				OnCurrentChanged();
			}

			if (wasBeforeFirst != isCurrentBeforeFirst)
			{
				OnPropertyChanged(isCurrentBeforeFirstChanged);
			}

			if (wasAfterLast != isCurrentAfterLast)
			{
				OnPropertyChanged(isCurrentAfterLastChanged);
			}

			if (oldItem != currentItem)
			{
				OnPropertyChanged(currentItemChanged);
			}

			if (oldPosition != currentPosition)
			{
				OnPropertyChanged(currentPositionChanged);
			}
		}

		/// <summary>
		/// Makes the first item current, or goes before first when the store is empty, then raises
		/// Reset.
		/// </summary>
		private void SetFirstItemAsCurrent()
		{
			if (list.Count > 0)
			{
				this.SetCurrent(this[0], 0);
			}
			else
			{
				this.SetCurrent(default(T), -1);
			}

			OnCollectionReset();
		}

		private void OnCurrentChanged()
		{
			if (CurrentChanged != null)
			{
				CurrentChanged(this, EventArgs.Empty);
			}
		}

		private bool MoveCurrentToNext()
		{
			ThrowIfDeferred();

			int nextPosition = currentPosition + 1;
			// At the after-last position this returns false instead of letting
			// MoveCurrentToPosition throw for Count + 1.
			return nextPosition <= this.Count && MoveCurrentToPosition(nextPosition);
		}

		private bool MoveCurrentToPosition(int position)
		{
			ThrowIfDeferred();

			// Valid positions run from -1 (before first) to Count (after last).
			if (position < -1 || position > this.Count)
			{
				throw new ArgumentOutOfRangeException("position");
			}

			// Returns false when a CurrentChanging handler cancels the move.
			if (position != currentPosition)
			{
				// Listeners get a chance to cancel only when the position actually changes.
				if (!OnCurrentChanging())
				{
					return false;
				}

				if (position == -1 || position == this.Count)
				{
					this.SetCurrent(null, position);
				}
				else
				{
					this.SetCurrent(this[position], position);
				}
			}

			// True only when a real item is current. Example: with Count 3, position 3 sets after
			// last and returns false, while position 2 returns true.
			return !isCurrentBeforeFirst && !isCurrentAfterLast;
		}

		/// <summary>
		/// With no subscribers, the move is always allowed.
		/// </summary>
		private bool OnCurrentChanging()
		{
			if (CurrentChanging == null)
			{
				return true;
			}

			CurrentChangingEventArgs e = new CurrentChangingEventArgs();
			CurrentChanging(this, e);
			return !e.Cancel;
		}
		/// <summary>
		/// Ends one DeferRefresh scope when disposed. Clearing its reference makes repeated Dispose
		/// calls a no-op, so the count is decremented once per scope.
		/// </summary>
		private class RefreshDeferrer : IDisposable
		{
			private OrderedCollectionView<T> list;

			public RefreshDeferrer(OrderedCollectionView<T> list)
			{
				this.list = list;
			}

			public void Dispose()
			{
				if (list != null)
				{
					list.EndDeferRefresh();
					list = null;
				}
			}
		}

		#region IDisposable Support
		private bool disposedValue = false; // To detect redundant calls

		/// <summary>
		/// Runs its cleanup once. Clearing loaded and detaching the handlers stops further
		/// notification handling, and the notifier is disposed along with the view, so it must not
		/// be shared with anything still using it.
		/// </summary>
		protected virtual void Dispose(bool disposing)
		{
			if (!disposedValue)
			{
				if (disposing)
				{
					// Dispose

					loaded = false;
					dataChangeNotifier.DataAdded -= DataChangeNotifier_DataAdded;
					dataChangeNotifier.DataRemoved -= DataChangeNotifier_DataRemoved;
					dataChangeNotifier.DataUpdated -= DataChangeNotifier_DataUpdated;
					((IDisposable)dataChangeNotifier)?.Dispose();
				}

				disposedValue = true;
			}
		}

		#endregion

		/// <summary>
		/// Before the first Load finishes, notifications are kept as closures over their event args
		/// and replayed by ExecuteDeferredEvents.
		/// </summary>
		private void HandleOrDefer(Action action)
		{
			if (this.loaded)
			{
				action();
			}
			else
			{
				this.deferredEventsQueue.Enqueue(action);
			}
		}

		/// <summary>
		/// Drains the queue in first-in, first-out order. Load calls this after setting loaded, so
		/// the replayed handlers run immediately instead of being queued again.
		/// </summary>
		private void ExecuteDeferredEvents()
		{
			while (this.deferredEventsQueue.Count > 0)
			{
				var deferredAction = this.deferredEventsQueue.Dequeue();
				deferredAction();
			}
		}

		/// <summary>
		/// Always passes true, so the managed cleanup of detaching handlers and disposing the
		/// notifier runs.
		/// </summary>
		public void Dispose()
		{
			// Do not change this code. Put cleanup code in Dispose(bool disposing) above.
			Dispose(true);
		}
	}
}
