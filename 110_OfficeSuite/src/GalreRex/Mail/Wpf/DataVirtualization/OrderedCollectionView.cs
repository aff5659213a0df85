/*
 * Presents items as a sorted, read-only WPF collection view with a current-item cursor, and keeps
 * the list in step with add, remove and update notifications. Load awaits the data loader, builds
 * the Id-keyed ordered list, picks the current item (the requested Id or else the first item),
 * then raises a Reset. Later change notifications are applied on the UI thread. Each one is
 * located by binary search with the loader's comparer and raises its own Add or Remove event plus
 * Count and indexer changes. Filtering, sorting and grouping are refused, so the order is always
 * the comparer's. Subclasses supply UpdateItem and may edit the list directly through ListInsert
 * and ListRemoveAt.
 */
using MimeKit;
using GalreRex.Framework;
using GalreRex.Mail.Common.DataTransfer;
using GalreRex.Mail.Core;
using GalreRex.Mail.Storage.Entities;
using GalreRex.Mail.Wpf.DataVirtualization.DataLoaderFilter;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Globalization;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows;

namespace GalreRex.Mail.Wpf.DataVirtualization
{
	/// <summary>
	/// Data virtualization support modeled on <see cref="System.Windows.Data.ListCollectionView"/>
	/// </summary>
	public abstract class OrderedCollectionView<T> : IDisposable, IList<T>, INotifyPropertyChanged, INotifyCollectionChanged, ICollectionView, ICollectionViewFactory
		where T : class, IHasIdentity
	{
		#region Private Fields

		/// <summary>
		/// One shared Reset argument object is reused for every reset, since it carries no per-call
		/// data.
		/// </summary>
		private static readonly NotifyCollectionChangedEventArgs collectionReset = new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset);
		private static readonly PropertyChangedEventArgs culturePropertyChanged = new PropertyChangedEventArgs(nameof(ICollectionView.Culture));
		private static readonly PropertyChangedEventArgs isCurrentBeforeFirstChanged = new PropertyChangedEventArgs(nameof(ICollectionView.IsCurrentBeforeFirst));
		private static readonly PropertyChangedEventArgs isCurrentAfterLastChanged = new PropertyChangedEventArgs(nameof(ICollectionView.IsCurrentAfterLast));
		private static readonly PropertyChangedEventArgs currentPositionChanged = new PropertyChangedEventArgs(nameof(ICollectionView.CurrentPosition));
		private static readonly PropertyChangedEventArgs currentItemChanged = new PropertyChangedEventArgs(nameof(ICollectionView.CurrentItem));
		private const string CountString = nameof(Count);
		/// <summary>
		/// "Item[]" is the property name WPF bindings watch for indexer changes; it is raised with
		/// Count on every single add or remove.
		/// </summary>
		protected const string IndexerName = "Item[]";

		private CultureInfo cultureInfo;
		private T currentItem;
		/// <summary>
		/// -1 means before the first item, which matches isCurrentBeforeFirst starting as true.
		/// </summary>
		private int currentPosition = -1;
		private readonly IDataChangeNotifier<T> dataChangeNotifier;
		private readonly IDataLoader<T> dataLoader;
		private Task dataLoadingTask;
		/// <summary>
		/// Nesting depth of DeferRefresh calls; while above zero, reading the current item or
		/// position and every MoveCurrentTo call throws.
		/// </summary>
		private int deferRefreshCount;
		private readonly AtomicBoolean firstDataBatchIndicator = new AtomicBoolean(true);
		private bool isCurrentAfterLast;
		private bool isCurrentBeforeFirst = true;
		private readonly AtomicBoolean isCurrentSelectedDuringLoad = new AtomicBoolean(false);
		private readonly AtomicBoolean isLoading = new AtomicBoolean(false);
		/// <summary>
		/// Null until Load finishes; until then Count reports 0 and the change handlers return
		/// without doing anything.
		/// </summary>
		private OrderedDictionary<long, T> list;
		private readonly ILogger logger;
		private bool needsRefresh;
		private LoadOptions loadOptions;
		private readonly Func<string, PerformanceMonitor> performanceMonitor;
		private bool disposedValue;

		#endregion Private Fields

		#region Public Constructors

		/// <summary>
		/// The notifier events stay subscribed until Dispose, so notifications can arrive at any
		/// time after construction.
		/// </summary>
		public OrderedCollectionView(ILogger logger, IDataLoader<T> dataLoader, IDataChangeNotifier<T> dataChangeNotifier, Func<string, PerformanceMonitor> performanceMonitor)
		{
			this.logger = logger;
			this.dataLoader = dataLoader;
			this.dataChangeNotifier = dataChangeNotifier;
			this.performanceMonitor = performanceMonitor;

			dataChangeNotifier.DataAdded += DataChangeNotifier_DataAdded;
			dataChangeNotifier.DataRemoved += DataChangeNotifier_DataRemoved;
			dataChangeNotifier.DataUpdated += DataChangeNotifier_DataUpdated;
		}

		#endregion Public Constructors

		#region Public Properties

		public int Version { get; set; }

		public IEnumerable SourceCollection => this;

		private object CurrentItem
		{
			get
			{
				ThrowIfDeferred();
				return currentItem;
			}
		}

		private int CurrentPosition
		{
			get
			{
				ThrowIfDeferred();
				return currentPosition;
			}
		}

		private bool IsRefreshDeferred => deferRefreshCount > 0;

		/// <summary>
		/// Returning itself means a binding to this object uses this same instance as its view
		/// instead of wrapping it.
		/// </summary>
		ICollectionView ICollectionViewFactory.CreateView()
		{
			return this;
		}

		#endregion Public Properties

		#region IList<T>

		/// <inheritdoc />
		public int Count => list?.Count ?? 0;

		/// <inheritdoc />
		public bool IsReadOnly => true;

		/// <inheritdoc />
		public T this[int index]
		{
			get
			{
				return list[index];
			}

			set
			{
				throw new NotSupportedException();
			}
		}

		/// <inheritdoc />
		public int IndexOf(T item)
		{
			// If the item is absent, this returns -1.
			var index = BinarySearch(item);
			// BinarySearch gives a negative complement of the insertion point when the item is
			// missing (for example ~2 = -3), and every negative result becomes -1 here.
			return index >= 0 ? index : -1;
		}

		/// <summary>
		/// Correct results need the list to be sorted by dataLoader.Comparer, and the list exists
		/// only after Load has run.
		/// </summary>
		protected int BinarySearch(T item)
		{
			return list.BinarySearch(item, dataLoader.Comparer);
		}

		/// <inheritdoc />
		public void Insert(int index, T item)
		{
			// Inserts at the given index with no notification, so the caller must keep comparer
			// order or later binary searches go wrong.
			list.Insert(index, item);
		}

		/// <inheritdoc />
		public void RemoveAt(int index)
		{
			list.RemoveAt(index);
		}

		/// <inheritdoc />
		public void Add(T item)
		{
			throw new NotSupportedException();
		}

		/// <inheritdoc />
		public void Clear()
		{
			throw new NotSupportedException();
		}

		/// <inheritdoc />
		public bool Contains(T item)
		{
			return list.BinarySearch(item, dataLoader.Comparer) >= 0;
		}

		/// <inheritdoc />
		public void CopyTo(T[] array, int arrayIndex)
		{
			throw new NotSupportedException();
		}

		/// <inheritdoc />
		public bool Remove(T item)
		{
			throw new NotSupportedException();
		}

		/// <inheritdoc />
		public IEnumerator<T> GetEnumerator()
		{
			// Reads Count on every step, so the enumeration is index-based and follows any changes
			// made while it runs.
			for (var i = 0; i < Count; i++)
				yield return this[i];
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			for (var i = 0; i < Count; i++)
				yield return this[i];
		}

		#endregion IList<T>

		#region Events

		/// <summary>
		/// Handlers can be attached only through the interface; the backing events are private.
		/// </summary>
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

		public event CurrentChangingEventHandler CurrentChanging;

		public event EventHandler CurrentChanged;

		#endregion Events

		#region ICollectionView

		public Predicate<object> Filter
		{
			get
			{
				// Together with CanFilter being false, this tells WPF that the view does no
				// filtering.
				return null;
			}

			set
			{
				throw new NotSupportedException();
			}
		}

		public bool CanFilter => false;

		public SortDescriptionCollection SortDescriptions => null;

		public bool CanSort => false;

		public bool CanGroup => false;

		public System.Collections.ObjectModel.ObservableCollection<GroupDescription> GroupDescriptions => null;

		public System.Collections.ObjectModel.ReadOnlyObservableCollection<object> Groups => null;

		public bool IsEmpty => Count == 0;

		object ICollectionView.CurrentItem => CurrentItem;

		int ICollectionView.CurrentPosition => CurrentPosition;

		public bool IsCurrentAfterLast => isCurrentAfterLast;

		public bool IsCurrentBeforeFirst => isCurrentBeforeFirst;


		System.Globalization.CultureInfo ICollectionView.Culture
		{
			get
			{
				return cultureInfo;
			}

			set
			{
				if (value == null)
				{
					throw new ArgumentNullException("value");
				}

				// The event fires only when a different culture is set.
				if (cultureInfo != value)
				{
					cultureInfo = value;
					OnPropertyChanged(culturePropertyChanged);
				}
			}
		}

		public bool Contains(object item)
		{
			var retVal = false;

			// A null item or one of another type gives false instead of throwing.
			if (item != null)
			{
				var typedItem = item as T;
				if (typedItem != null)
				{
					retVal = list.BinarySearch(typedItem, dataLoader.Comparer) >= 0;
				}
			}

			return retVal;
		}

		public void Refresh()
		{
			// Raises only a Reset, so bound controls re-read the current list; no data is loaded
			// again.
			OnCollectionReset();
		}

		IDisposable ICollectionView.DeferRefresh()
		{
			// Each call must be matched by disposing the returned deferrer, which decrements the
			// count through EndDeferRefresh.
			deferRefreshCount++;
			return new RefreshDeferrer(this);
		}

		IEnumerable ICollectionView.SourceCollection => this;

		bool ICollectionView.MoveCurrentTo(object item)
		{
			ThrowIfDeferred();
			// An item that isn't found gives -1, which moves the cursor before the first item and
			// returns false.
			var index = IndexOf(item as T);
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
			// On an empty list this is -1, which means before the first item.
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
			// From position 0 this moves to -1 and returns false; from -1 the check fails at -2
			// and the cursor stays put.
			var position = currentPosition - 1;
			return (position >= -1 && MoveCurrentToPosition(position));
		}

		#endregion ICollectionView

		#region Private Methods

		/// <summary>
		/// For each updated item: if it is listed and still passes the loader's filter and search,
		/// the subclass merges it in; if it is listed but no longer passes, it is removed; if it is
		/// not listed but now passes, it is added. VerifyAccess throws when called off the UI
		/// thread.
		/// </summary>
		private void DataChangeNotifier_DataUpdated(object sender, DataItemsEventArgs<T> e)
		{
			Application.Current.Dispatcher.VerifyAccess();

			if (list == null)
				return;

			foreach (var updatedItem in e.DataItems)
			{
				var updatedTempSummary = updatedItem as IMailMessageSummaryLight;
				var updatedItemMatchesFilterAndSearch = dataLoader.FilterFunc(updatedTempSummary) && dataLoader.SearchFunc(updatedTempSummary);
				if (list.ContainsKey(updatedItem.Id))
				{
					var listItem = list[updatedItem.Id];

					if (updatedItemMatchesFilterAndSearch)
					{
						UpdateItem(listItem, updatedItem);
					}
					else
					{
						// The list's own instance is removed rather than the updated one, so the
						// binary search compares the sort values that are actually stored.
						var dataItemsEventArgs = new DataItemsEventArgs<T>();
						dataItemsEventArgs.DataItems = new[] { listItem };

						DataRemovedHandler(dataItemsEventArgs);
					}
				}
				else if (updatedItemMatchesFilterAndSearch)
				{
					var dataItemsEventArgs = new DataItemsEventArgs<T>();
					dataItemsEventArgs.DataItems = new[] { updatedItem };

					DataAddedHandler(dataItemsEventArgs);
				}
			}
		}

		/// <summary>
		/// Called only for items that are already listed and still pass filter and search.
		/// </summary>
		protected abstract void UpdateItem(T listItem, T updatedItem);

		private void DataChangeNotifier_DataRemoved(object sender, DataItemsEventArgs<T> e)
		{
			Application.Current.Dispatcher.VerifyAccess();

			if (list == null)
				return;

			DataRemovedHandler(e);
		}

		/// <summary>
		/// Returns the index the item had before removal, or a negative value when it was absent,
		/// in which case nothing is raised.
		/// </summary>
		private int RemoveItem(T item)
		{
			var index = BinarySearch(item);
			if (index >= 0)
			{
				var removedItem = list[index];

				list.RemoveAt(index);

				OnPropertyChanged(CountString);
				OnPropertyChanged(IndexerName);
				OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Remove, removedItem, index));
			}

			return index;
		}

		protected void ListRemoveAt(int index)
		{
			list.RemoveAt(index);
		}

		protected void ListInsert(int index, T item)
		{
			list.Insert(index, item);
		}

		/// <summary>
		/// Clears the current item first, removes each item, then moves the cursor to a nearby
		/// survivor. Reading CurrentPosition throws while refresh is deferred. Example with 10
		/// items, current at 5, removing the items at 2 and 5: the first removal moves current to 4
		/// and the anchor to 2. The second item is now at 4, so current becomes -1 and the anchor
		/// becomes 4. With 8 items left, list[4] becomes current, which is the item that followed
		/// the old current.
		/// </summary>
		private void DataRemovedHandler(DataItemsEventArgs<T> e)
		{
			var newCurrentIndex = CurrentPosition;
			SetCurrent(null, -1);

			var oldListOrginalIndex = -1;
			foreach (var item in e.DataItems)
			{
				var oldListIndex = RemoveItem(item);
				if (oldListIndex >= 0)
				{
					if (newCurrentIndex == oldListIndex)
					{
						newCurrentIndex = -1;
					}
					else if (newCurrentIndex > oldListIndex)
					{
						newCurrentIndex = --newCurrentIndex;
					}
				}

				// The anchor tracks the highest removal position, minus one whenever a later
				// removal lands at or before it.
				if (oldListOrginalIndex < oldListIndex)
				{
					oldListOrginalIndex = oldListIndex;
				}
				else if (oldListIndex >= 0)
				{
					oldListOrginalIndex = --oldListOrginalIndex;
				}
			}

			// When every item is gone, the current item stays null at -1.
			if (list.Count > 0)
			{
				if (newCurrentIndex >= 0)
				{
					oldListOrginalIndex = newCurrentIndex;
				}

				// Clamps an anchor past the end to the last item.
				if (oldListOrginalIndex > list.Count - 1)
				{
					SetCurrent(list[list.Count - 1], list.Count - 1);
				}
				else if (oldListOrginalIndex >= 0)
				{
					SetCurrent(list[oldListOrginalIndex], oldListOrginalIndex);
				}
			}
		}

		private void DataChangeNotifier_DataAdded(object sender, DataItemsEventArgs<T> e)
		{
			Application.Current.Dispatcher.VerifyAccess();

			if (list == null)
				return;

			DataAddedHandler(e);
		}

		private bool AddItem(T item)
		{
			var index = BinarySearch(item);
			// An item that is already present is ignored, so duplicate notifications don't insert
			// twice.
			if (index < 0)
			{
				// Turns the complement back into the insertion point; for example, -3 becomes 2.
				index = ~index;
				list.Insert(index, item);
				OnPropertyChanged(CountString);
				OnPropertyChanged(IndexerName);
				OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, item, index));
			}

			return index < 0;
		}

		private void DataAddedHandler(DataItemsEventArgs<T> e)
		{
			// Each item raises its own Add event; the current item and position are left unchanged
			// here.
			foreach (var item in e.DataItems)
			{
				AddItem(item);
			}
		}

		/// <summary>
		/// Loads the items.
		/// </summary>
		public async Task Load(LoadOptions loadOptions)
		{
			var currentWasSet = false;

			// Only the loader call and the list build are timed.
			using (performanceMonitor("OrderedCollectionView data load"))
			{
				var items = await dataLoader.Load();
				// Later lookups use binary search, so the loaded items must already be in Comparer
				// order.
				list = new OrderedDictionary<long, T>(items, item => item.Id);
			}

			if (loadOptions.CurrentItemId != null)
			{
				T itemToSetCurrent = null;
				// The Id is first checked as a key, and its position is then found by binary
				// search.
				if (list.ContainsKey((long)loadOptions.CurrentItemId))
				{
					itemToSetCurrent = list[(long)loadOptions.CurrentItemId];
				}

				if (itemToSetCurrent != null)
				{
					var index = BinarySearch(itemToSetCurrent);
					if (index >= 0)
					{
						isCurrentSelectedDuringLoad.SetValue(true);
						SetCurrent(itemToSetCurrent, index);
						currentWasSet = true;
					}
				}
			}

			// Falls back to the first item; on an empty list the previous current values remain.
			if (!currentWasSet && Count > 0)
			{
				SetCurrent(list[0], 0);
			}

			// The Reset comes after the cursor is set, so rebuilt controls pick up the current
			// item.
			OnCollectionReset();
		}

		private void ThrowIfDeferred()
		{
			if (IsRefreshDeferred)
			{
				throw new Exception("Can't do this while CollectionView refresh is deferred.");
			}
		}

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

		private void EndDeferRefresh()
		{
			// Refreshes only when the outermost deferral ends and a refresh was asked for in the
			// meantime.
			if (--deferRefreshCount == 0 && needsRefresh)
			{
				needsRefresh = false;
				Refresh();
			}
		}

		protected virtual void OnPropertyChanged(PropertyChangedEventArgs e)
		{
			PropertyChanged?.Invoke(this, e);
		}

		private event PropertyChangedEventHandler PropertyChanged;

		protected virtual void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
		{
			CollectionChanged?.Invoke(this, e);
		}

		private void OnCollectionReset()
		{
			OnCollectionChanged(collectionReset);
		}

		protected void OnPropertyChanged(string propertyName)
		{
			OnPropertyChanged(new PropertyChangedEventArgs(propertyName));
		}

		private event NotifyCollectionChangedEventHandler CollectionChanged;

		/// <summary>
		/// All state is updated before any event is raised, so handlers see consistent values.
		/// CurrentChanging is not raised here, so callers that allow cancellation must call
		/// OnCurrentChanging first. A position equal to Count counts as after the last item.
		/// </summary>
		private void SetCurrent(T newItem, int newPosition)
		{
			var wasBeforeFirst = isCurrentBeforeFirst;
			var wasAfterLast = isCurrentAfterLast;
			var oldItem = currentItem;
			var oldPosition = currentPosition;
			isCurrentBeforeFirst = newPosition < 0;
			isCurrentAfterLast = newPosition >= Count;
			currentItem = newItem;
			currentPosition = newPosition;

			// Items are compared by reference, so a different instance with the same Id still
			// counts as a change.
			if (oldItem != currentItem)
				OnCurrentChanged();

			if (wasBeforeFirst != isCurrentBeforeFirst)
				OnPropertyChanged(isCurrentBeforeFirstChanged);

			if (wasAfterLast != isCurrentAfterLast)
				OnPropertyChanged(isCurrentAfterLastChanged);

			if (oldItem != currentItem)
				OnPropertyChanged(currentItemChanged);

			if (oldPosition != currentPosition)
				OnPropertyChanged(currentPositionChanged);
		}

		private void SetFirstItemAsCurrent()
		{
			// Set the first item as the Current item
			if (list.Count > 0)
			{
				SetCurrent(list[0], 0);
			}
			else
			{
				SetCurrent(null, -1);
			}
			OnCollectionReset();
		}

		private void OnCurrentChanged()
		{
			CurrentChanged?.Invoke(this, EventArgs.Empty);
		}

		private bool MoveCurrentToNext()
		{
			ThrowIfDeferred();
			var position = currentPosition + 1;
			// Moving to Count is allowed; it places the cursor after the last item and returns
			// false.
			return (position <= Count && MoveCurrentToPosition(position));
		}

		private bool MoveCurrentToPosition(int position)
		{
			ThrowIfDeferred();

			// Valid positions are -1 through Count, and the two ends carry a null item.
			if (position < -1 || position > Count)
				throw new ArgumentOutOfRangeException("position");

			if (position != currentPosition)
			{
				if (OnCurrentChanging())
				{
					if (position == -1 || position == Count)
						SetCurrent(null, position);
					else
						SetCurrent(this[position], position);
				}
				else
				{
					return false;
				}
			}
			// True only when the cursor rests on a real item; if the position is unchanged,
			// nothing is raised.
			return !isCurrentBeforeFirst && !isCurrentAfterLast;
		}

		private bool OnCurrentChanging()
		{
			if (CurrentChanging == null)
			{
				return true;
			}
			var args = new CurrentChangingEventArgs();
			// Any one handler that sets Cancel vetoes the move.
			CurrentChanging(this, args);
			return !args.Cancel;
		}

		#endregion Private Methods

		#region Nested Types

		/// <summary>
		/// Nulling the reference on Dispose makes a second Dispose a no-op, so the deferral count
		/// drops only once.
		/// </summary>
		private class RefreshDeferrer : IDisposable
		{
			#region Private Fields

			private OrderedCollectionView<T> list;

			#endregion Private Fields

			#region Public Constructors

			public RefreshDeferrer(OrderedCollectionView<T> list)
			{
				this.list = list;
			}

			#endregion Public Constructors

			#region Public Methods

			public void Dispose()
			{
				if (list != null)
				{
					list.EndDeferRefresh();
					list = null;
				}
			}

			#endregion Public Methods
		}

		#endregion Nested Types

		protected virtual void Dispose(bool disposing)
		{
			// The flag makes repeated calls do nothing; the handlers are unsubscribed before the
			// notifier itself is disposed.
			if (!disposedValue)
			{
				if (disposing)
				{
					dataChangeNotifier.DataAdded -= DataChangeNotifier_DataAdded;
					dataChangeNotifier.DataRemoved -= DataChangeNotifier_DataRemoved;
					dataChangeNotifier.DataUpdated -= DataChangeNotifier_DataUpdated;
					dataChangeNotifier?.Dispose();
				}

				disposedValue = true;
			}
		}

		public void Dispose()
		{
			// Do not change this code. Put cleanup code in Dispose(bool disposing) above.
			Dispose(true);
		}
	}
}
