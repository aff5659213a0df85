/*
 * Presents a sorted list with group rows as a read-only WPF collection view that tracks a current
 * position. The view hands its add, remove and move handlers to an ObservableCollectionWithGroups
 * through a GroupContext. The list calls them with indices, and each handler shifts or re-picks
 * CurrentPosition before raising the matching CollectionChanged event. Navigation skips group rows
 * that are expanded and lands on plain items or collapsed groups. Filtering, sorting and view-side
 * grouping are reported as unavailable; Clear, Insert, RemoveAt and the indexer setter throw,
 * while Add, Remove and UpdateItem are passed to the list.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Runtime.CompilerServices;

using Telerik.Windows.Data;

namespace GalreRex.Organizer.Wpf.CollectionViews
{
	public class GroupCollectionView<TItem, TGroup> : IGroupCollectionView<TItem, TGroup>
		where TItem : class
		where TGroup : IGroup<TItem>, TItem
	{
		/// <summary>
		/// The Reset arguments carry no per-call data, so this one instance is reused by every
		/// Refresh.
		/// </summary>
		private static readonly NotifyCollectionChangedEventArgs collectionReset = new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset);
		private static readonly PropertyChangedEventArgs culturePropertyChanged = new PropertyChangedEventArgs(nameof(ICollectionView.Culture));
		private static readonly PropertyChangedEventArgs isCurrentBeforeFirstChanged = new PropertyChangedEventArgs(nameof(IsCurrentBeforeFirst));
		private static readonly PropertyChangedEventArgs isCurrentAfterLastChanged = new PropertyChangedEventArgs(nameof(IsCurrentAfterLast));
		private const string CountString = "Count";

		/// <summary>
		/// The name of the indexer property.
		/// </summary>
		protected const string IndexerName = "Item[]";

		/// <summary>
		/// Number of DeferRefresh handles not yet disposed; while it is above zero, any move of the
		/// current item that reaches the event raisers throws.
		/// </summary>
		private int deferRefreshCount;
		private CultureInfo cultureInfo;

		public event CurrentChangingEventHandler CurrentChanging;
		public event EventHandler CurrentChanged;

		private class RefreshDeferrer : IDisposable
		{
			private readonly Action action;

			public RefreshDeferrer(Action action)
			{
				this.action = action;
			}

			public void Dispose()
			{
				this.action();
			}
		}

		private event PropertyChangedEventHandler PropertyChanged;

		private event NotifyCollectionChangedEventHandler CollectionChanged;

		private ObservableCollectionWithGroups<TItem, TGroup> list;

		/// <summary>
		/// Passing the three handlers into the list is what keeps CurrentPosition in step with
		/// every change the list makes.
		/// </summary>
		public GroupCollectionView(
			List<TItem> sortedList,
			IComparer<TItem> comparer,
			IGrouping<TGroup, TItem> grouping)
		{
			list = new ObservableCollectionWithGroups<TItem, TGroup>(
				sortedList,
				comparer,
				new GroupContext<TItem, TGroup>(
					grouping,
					OnItemAdded,
					OnItemRemoved,
					OnItemMoved));
		}

		/// <summary>
		/// An insert at or before the current slot pushes the current item down one. For example,
		/// with current 2, an insert at 1 gives 3. Only the position changes; no CurrentChanging or
		/// CurrentChanged is raised, because the same item stays current. With no current item
		/// (-1), the position is left alone.
		/// </summary>
		private void OnItemAdded(int index, TItem item)
		{
			if (index <= this.CurrentPosition)
			{
				CurrentPosition++;
			}

			this.OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, item, index));
		}

		/// <summary>
		/// Set to 1 only while OnItemRemoved repositions the current item. CurrentItem subtracts it
		/// and MoveCurrentToIndex widens its range by it, so a position one past the shrunken list
		/// stays readable and reachable. It is reset to 0 in the finally block.
		/// </summary>
		private int currentlyRemovingAdjustment = 0;

		/// <summary>
		/// When the current item itself is removed, a replacement is picked first. It is the
		/// nearest non-expanded row at or after the removed slot, otherwise the nearest one before
		/// it, otherwise row 0, or -1 for an empty list. After that, any removal at or before the
		/// position shifts the position down by one.
		/// </summary>
		private void OnItemRemoved(int index, TItem item)
		{
			if (index == this.CurrentPosition)
			{
				try
				{
					int newIndex = -1;
					if (list.Count == 0)
					{
						newIndex = -1;
					}
					else
					{
						// Search for the next item that is not an expandable
						// group if there is any.
						for (int i = index; i < list.Count; i++)
						{
							if (IsNotExpandedGroup(i))
							{
								// Example: current 3 is removed and row 3 now holds a plain item.
								// The position becomes 4, the move goes to 4 (allowed because the
								// range check adds the adjustment), and the decrement below brings
								// it back to 3.
								currentlyRemovingAdjustment = 1;
								// Raised with the adjustment so that CurrentItem still reads slot
								// index until the move below.
								this.CurrentPosition = index + currentlyRemovingAdjustment;
								newIndex = i + currentlyRemovingAdjustment;
								break;
							}
						}

						// Did not find what we are looking for in front of
						// the removed item. Search backwards.
						if (newIndex == -1)
						{
							// Math.Max keeps the backward scan from starting below row 0 when row
							// 0 was the one removed.
							for (int i = Math.Max(index - 1, 0); i >= 0; i--)
							{
								if (IsNotExpandedGroup(i))
								{
									newIndex = i;
									break;
								}
							}

							// Fall back on the first item.
							if (newIndex == -1 && list.Count > 0)
							{
								newIndex = 0;
							}
						}
					}

					// If a CurrentChanging handler cancels, the adjustment is taken off again so
					// the decrement below starts from the unshifted position.
					if (!this.MoveCurrentToPosition(newIndex))
					{
						this.CurrentPosition -= currentlyRemovingAdjustment;
					}
				}
				finally
				{
					currentlyRemovingAdjustment = 0;
				}
			}

			if (index <= this.CurrentPosition)
			{
				CurrentPosition--;
			}

			this.OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Remove, item, index));
		}

		private void OnItemMoved(int oldIndex, int newIndex, TItem item)
		{
			// A move of the current item follows it; a move of another item across the current
			// position shifts the position by one.
			if (oldIndex == this.CurrentPosition)
			{
				this.CurrentPosition = newIndex;
			}
			else if (this.CurrentPosition >= 0)
			{
				if (oldIndex < this.CurrentPosition)
				{
					this.CurrentPosition--;
				}

				if (newIndex <= this.CurrentPosition)
				{
					this.CurrentPosition++;
				}
			}

			OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Move, item, newIndex, oldIndex));
		}

		protected void OnPropertyChanged(PropertyChangedEventArgs e)
		{
			PropertyChanged?.Invoke(this, e);
		}

		protected void OnPropertyChanged(string propertyName)
		{
			this.OnPropertyChanged(new PropertyChangedEventArgs(propertyName));
		}

		protected void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
		{
			CollectionChanged?.Invoke(this, e);
		}

		private void OnCollectionReset()
		{
			this.OnCollectionChanged(collectionReset);
		}

		#region ICollectionView
		/// <summary>
		/// Null is rejected, and PropertyChanged fires only when a different instance is assigned.
		/// </summary>
		CultureInfo ICollectionView.Culture
		{
			get
			{
				return this.cultureInfo;
			}

			set
			{
				if (value == null)
				{
					throw new ArgumentNullException(nameof(value));
				}

				if (this.cultureInfo != value)
				{
					this.cultureInfo = value;
					this.OnPropertyChanged(culturePropertyChanged);
				}
			}
		}

		public IEnumerable SourceCollection
		{
			get
			{
				return list;
			}
		}

		public Predicate<object> Filter
		{
			get
			{
				return null;
			}

			set
			{
				throw new NotSupportedException();
			}
		}

		public bool CanFilter
		{
			get
			{
				return false;
			}
		}

		public SortDescriptionCollection SortDescriptions
		{
			get
			{
				return null;
			}
		}

		public bool CanSort
		{
			get
			{
				return false;
			}
		}

		public bool CanGroup
		{
			get
			{
				return false;
			}
		}

		public ObservableCollection<GroupDescription> GroupDescriptions
		{
			get
			{
				return null;
			}
		}

		public ReadOnlyObservableCollection<object> Groups
		{
			get
			{
				return null;
			}
		}

		public bool IsEmpty
		{
			get
			{
				return list.Count == 0;
			}
		}

		event PropertyChangedEventHandler INotifyPropertyChanged.PropertyChanged
		{
			add
			{
				this.PropertyChanged += value;
			}
			remove
			{
				this.PropertyChanged -= value;
			}
		}

		event NotifyCollectionChangedEventHandler INotifyCollectionChanged.CollectionChanged
		{
			add
			{
				this.CollectionChanged += value;
			}
			remove
			{
				this.CollectionChanged -= value;
			}
		}

		#endregion

		object ICollectionView.CurrentItem
		{
			get
			{
				return this.CurrentItem;
			}
		}

		int ICollectionView.CurrentPosition
		{
			get { return CurrentPosition; }
		}

		public object CurrentItem
		{
			get
			{
				// Reads are offset by currentlyRemovingAdjustment. The getter returns null when
				// the offset position falls outside the list, including -1 for no current item.
				if (CurrentPosition <= -1
					|| CurrentPosition - currentlyRemovingAdjustment >= list.Count)
					return default(TItem);
				return this.list[CurrentPosition - currentlyRemovingAdjustment];
			}

			set
			{
				// The cast means that assigning an object that is not a TItem throws
				// InvalidCastException.
				MoveCurrentTo((TItem)value);
			}
		}

		/// <summary>
		/// Starts at 0 as the property default, even for an empty list; -1 marks no current item
		/// after a move to -1. Both the Move methods and the list-change handlers write it
		/// directly.
		/// </summary>
		public int CurrentPosition { get; set; }

		public bool IsCurrentAfterLast
		{
			get
			{
				throw new NotSupportedException();
			}
		}

		public bool IsCurrentBeforeFirst
		{
			get
			{
				throw new NotSupportedException();
			}
		}

		public bool IsReadOnly
		{
			get
			{
				return true;
			}
		}

		public int Count
		{
			get
			{
				return list?.Count ?? 0;
			}
		}

		public object SyncRoot
		{
			get
			{
				throw new NotSupportedException();
			}
		}

		public bool IsSynchronized
		{
			get
			{
				return false;
			}
		}

		public TItem this[int index]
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

		public void Clear()
		{
			throw new NotSupportedException();
		}

		public bool Contains(object item)
		{
			bool contains = false;
			if (item != null)
			{
				var casted = item as TItem;
				if (casted != null)
				{
					contains = list.Contains(casted);
				}
			}

			return contains;
		}

		public void CopyTo(Array array, int index)
		{
			throw new NotSupportedException();
		}

		/// <summary>
		/// Each call adds one to the counter and each handle removes one when disposed, so nested
		/// deferrals end only after every handle is disposed. Deferral does not hold back
		/// collection notifications; it only makes current-item moves throw.
		/// </summary>
		IDisposable ICollectionView.DeferRefresh()
		{
			this.deferRefreshCount++;
			return new RefreshDeferrer(() => this.deferRefreshCount--);
		}

		public IEnumerator<TItem> GetEnumerator()
		{
			// Yields through the indexer and re-reads Count on each step.
			for (int i = 0; i < Count; i++)
			{
				yield return this[i];
			}
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}

		public int IndexOf(object item)
		{
			int index = -1;

			if (item != null)
			{
				var casted = item as TItem;
				if (casted != null)
				{
					index = list.IndexOf(casted);
				}
			}

			return index;
		}

		public void Insert(int index, object value)
		{
			throw new NotSupportedException("The list is sorted. You cannot insert at arbitrary position. Use add method");
		}

		private bool IsRefreshDeferred
		{
			get
			{
				return this.deferRefreshCount > 0;
			}
		}

		private void ThrowIfDeferred()
		{
			if (this.IsRefreshDeferred)
			{
				throw new Exception("Can't do this while CollectionView refresh is deferred.");
			}
		}

		bool ICollectionView.MoveCurrentTo(object item)
		{
			this.ThrowIfDeferred();
			int index = this.IndexOf(item as TItem);
			// An item that is not in the list gives index -1. The move then clears the current
			// item, and the method still returns false.
			return this.MoveCurrentToPosition(index) && index >= 0;
		}

		bool ICollectionView.MoveCurrentToFirst()
		{
			this.ThrowIfDeferred();
			return this.MoveCurrentToFirst();
		}

		bool ICollectionView.MoveCurrentToLast()
		{
			this.ThrowIfDeferred();
			return this.MoveCurrentToLast();
		}

		bool ICollectionView.MoveCurrentToNext()
		{
			// These two do not check deferral themselves, but OnCurrentChanging does, so a move
			// with an in-range index still throws while deferred.
			return MoveCurrentToNext();
		}

		bool ICollectionView.MoveCurrentToPosition(int position)
		{
			return MoveCurrentToPosition(position);
		}

		bool ICollectionView.MoveCurrentToPrevious()
		{
			this.ThrowIfDeferred();
			return this.MoveCurrentToPrevious();
		}

		public bool MoveCurrentTo(TItem item)
		{
			// Passing the item that is already current returns true without raising
			// CurrentChanging or CurrentChanged. Otherwise an unknown item clears the current item
			// and returns false, as in the interface overload.
			if (object.ReferenceEquals(item, this.CurrentItem))
				return true;

			int index = this.IndexOf(item);
			return this.MoveCurrentToIndex(index) && index >= 0;
		}

		public bool MoveCurrentToPosition(int index)
		{
			return this.MoveCurrentToIndex(index);
		}

		public bool MoveCurrentToFirst()
		{
			// Starting from -1 makes the scan begin at row 0. On an empty list the result is -1,
			// and the move to -1 returns true.
			int index = FindNextItem(-1);
			return MoveCurrentToIndex(index);
		}

		public bool MoveCurrentToLast()
		{
			// Goes to the last row even when that row is an expanded group; on an empty list this
			// is -1.
			return MoveCurrentToIndex(list.Count - 1);
		}

		public bool MoveCurrentToNext()
		{
			int index = FindNextItem(CurrentPosition);
			return MoveCurrentToIndex(index);
		}

		public bool MoveCurrentToPrevious()
		{
			int index = FindPreviousItem(CurrentPosition);
			return MoveCurrentToIndex(index);
		}

		/// <summary>
		/// Scans backward from one before currentIndex for a row that is not an expanded group, and
		/// returns the start row if none is found. The start is clamped to 0, so from 0 or -1 the
		/// result is 0.
		/// </summary>
		private int FindPreviousItem(int currentIndex)
		{
			int index = Math.Max(0, currentIndex - 1);
			for (int i = index; i >= 0 && i < list.Count; i--)
			{
				if (IsNotExpandedGroup(i))
				{
					index = i;
					break;
				}
			}

			return index;
		}

		/// <summary>
		/// Scans forward from currentIndex + 1, clamped to the last row, for a row that is not an
		/// expanded group, and returns the start row if none matches. At the end of the list the
		/// position therefore stays on the last row.
		/// </summary>
		private int FindNextItem(int currentIndex)
		{
			int index = Math.Min(list.Count - 1, currentIndex + 1);
			for (int i = index; i < list.Count; i++)
			{
				if (IsNotExpandedGroup(i))
				{
					index = i;
					break;
				}
			}

			return index;
		}

		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		private bool IsNotExpandedGroup(int index)
		{
			// True for plain items and for collapsed groups, so only expanded groups are skipped.
			return !(this.list[index] is TGroup group) || !group.IsExpanded;
		}

		/// <summary>
		/// Accepts -1 (no current item) through Count - 1, widened by one while a removal is
		/// handled. A CurrentChanging handler can cancel the move; otherwise the position is set,
		/// CurrentChanged fires, and PropertyChanged reports CurrentItem.
		/// </summary>
		private bool MoveCurrentToIndex(int i)
		{
			if (list == null)
			{
				return false;
			}

			if (i < -1
				|| i >= list.Count + currentlyRemovingAdjustment)
			{
				return false;
			}

			var e = new CurrentChangingEventArgs();
			OnCurrentChanging(e);
			if (e.Cancel)
			{
				return false;
			}

			CurrentPosition = i;

			OnCurrentChanged();

			return true;
		}

		private void OnCurrentChanged()
		{
			this.ThrowIfDeferred();
			CurrentChanged?.Invoke(this, EventArgs.Empty);
			this.OnPropertyChanged("CurrentItem");
		}

		private void OnCurrentChanging(CurrentChangingEventArgs e)
		{
			this.ThrowIfDeferred();
			CurrentChanging?.Invoke(this, e);
		}

		public void Refresh()
		{
			// Raises a Reset notification only; it neither rebuilds the list nor checks deferral.
			this.OnCollectionReset();
		}

		public void RemoveAt(int index)
		{
			throw new NotSupportedException("The list is sorted. You cannot remove at arbitrary position. Use add method");
		}

		public int IndexOf(TItem item)
		{
			return list.IndexOf(item);
		}

		public void Insert(int index, TItem item)
		{
			throw new NotSupportedException("The list is sorted. You cannot insert at arbitrary position. Use add method");
		}

		public void Add(TItem item)
		{
			list.Add(item);
		}

		public bool Contains(TItem item)
		{
			return list.Contains(item);
		}

		public void CopyTo(TItem[] array, int arrayIndex)
		{
			throw new NotSupportedException();
		}

		public bool Remove(TItem item)
		{
			return list.Remove(item);
		}

		ICollectionView ICollectionViewFactory.CreateView()
		{
			return this;
		}

		public void UpdateItem<TContext>(TItem item, TContext context, Action<TItem, TContext> updateAction)
		{
			list.UpdateItem(item, context, updateAction);
		}

		public IEnumerator<TItem> GetDataEnumerator()
		{
			return list.GetDataEnumerator();
		}

		public IEnumerable<TItem> GetChildren(TItem group)
		{
			return list.GetChildren(group);
		}
	}
}
