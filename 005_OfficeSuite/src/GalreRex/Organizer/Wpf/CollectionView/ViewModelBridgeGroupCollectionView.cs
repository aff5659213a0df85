/*
 * Wraps a grouped collection view of raw items and exposes it as a view of view models,
 * translating between the two: reads map each raw item through the abstract GetViewModel, and
 * writes unwrap a view model to its Item and forward it. Indexing, Count, enumeration, currency
 * and refresh all go to the wrapped view, whose positions are reused unchanged. Its
 * collection-change events are re-raised with view models in place of items, and group expand or
 * collapse events copy the group's state onto the matching view model. Clear, CopyTo, UpdateItem
 * and the indexer setter throw NotSupportedException.
 */
using GalreRex.Framework;
using GalreRex.Organizer.Wpf.Controls;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Globalization;
using System.Linq;

namespace GalreRex.Organizer.Wpf.CollectionView
{
	/// <summary>
	/// This class is a base class that creates a bridge between view models and their underlying data. The 90% of functions create vm from underlying items and return them.
	/// </summary>
	public abstract class ViewModelBridgeGroupCollectionView<TViewModel, TItem, TGroup> : IGroupCollectionView<TViewModel, TGroup>
		where TViewModel : class, Interfaces.IItemContainer<TItem>, IListViewDataItem
		where TItem : class
		where TGroup : IGroup<TItem>, TItem
	{
		/// <summary>
		/// The wrapped view; the indexer, Count and list operations also cast it to
		/// IList&lt;TItem&gt; or ICollection&lt;TItem&gt;, so it must implement those too.
		/// </summary>
		protected readonly IGroupCollectionView<TItem, TGroup> groupCollectionView;

		/// <summary>
		/// Maps a raw item or group to its view model; the expand handler tolerates a null result.
		/// </summary>
		protected abstract TViewModel GetViewModel(TItem item);

		public ViewModelBridgeGroupCollectionView(IGroupCollectionView<TItem, TGroup> groupCollection, IGroupObservable<TGroup> groupObservable)
		{
			this.groupCollectionView = groupCollection;
			groupCollection.CollectionChanged += GroupCollection_CollectionChanged;
			//Incoming change
			groupObservable.Expanded += GroupObservable_ExpandedChanged;
			//Outgoing change, for Telerik
			groupObservable.Collapsed += GroupObservable_ExpandedChanged;
		}

		/// <summary>
		/// Handles both Expanded and Collapsed; it reads the flag from the group itself, so one
		/// handler covers both directions.
		/// </summary>
		private void GroupObservable_ExpandedChanged(object sender, GroupEventArgs<TGroup> e)
		{
			var viewModel = GetViewModel(e.Group);
			if (viewModel != null)
			{
				viewModel.IsExpanded = e.Group.IsExpanded;
			}
		}

		public TViewModel this[int index]
		{
			get
			{
				// Positions match the wrapped view one to one; the view model is looked up again
				// on every read rather than stored.
				return GetViewModel(((IList<TItem>)groupCollectionView)[index]);
			}
			set
			{
				throw new NotSupportedException();
			}
		}

		private TItem GetItem(TViewModel viewModel)
		{
			// TViewModel already implements IItemContainer<TItem>, so this cast yields null only
			// when viewModel itself is null, and the result is then null.
			var choosableItem = viewModel as Interfaces.IItemContainer<TItem>;
			if (choosableItem == null)
			{
				return default(TItem);
			}
			else
			{
				return choosableItem.Item;
			}
		}

		public int Count
		{
			get
			{
				return ((ICollection<TItem>)groupCollectionView).Count;
			}
		}

		public bool IsReadOnly
		{
			get
			{
				return ((ICollection<TItem>)groupCollectionView).IsReadOnly;
			}
		}

		public CultureInfo Culture
		{
			get
			{
				return groupCollectionView.Culture;
			}
			set
			{
				groupCollectionView.Culture = value;
			}
		}

		public IEnumerable SourceCollection
		{
			get
			{
				return groupCollectionView.SourceCollection;
			}
		}

		public Predicate<object> Filter
		{
			get
			{
				return groupCollectionView.Filter;
			}
			set
			{
				groupCollectionView.Filter = value;
			}
		}

		/// <summary>
		/// Reports false even though Filter is forwarded to the wrapped view.
		/// </summary>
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
				// Sorting and grouping descriptions are not exposed; callers get null here and
				// from GroupDescriptions and Groups.
				return null;
			}
		}

		public bool CanSort
		{
			get
			{
				return groupCollectionView.CanSort;
			}
		}

		public bool CanGroup
		{
			get
			{
				return groupCollectionView.CanGroup;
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
				return groupCollectionView.IsEmpty;
			}
		}

		public object CurrentItem
		{
			get
			{
				return GetViewModel((TItem)groupCollectionView.CurrentItem);
			}
		}

		public int CurrentPosition
		{
			get
			{
				return groupCollectionView.CurrentPosition;
			}
		}

		public bool IsCurrentAfterLast
		{
			get
			{
				return groupCollectionView.IsCurrentAfterLast;
			}
		}

		public bool IsCurrentBeforeFirst
		{
			get
			{
				return groupCollectionView.IsCurrentBeforeFirst;
			}
		}

		public bool IsFixedSize
		{
			get
			{
				return groupCollectionView.IsFixedSize;
			}
		}

		public object SyncRoot
		{
			get
			{
				return groupCollectionView.SyncRoot;
			}
		}

		public bool IsSynchronized
		{
			get
			{
				return groupCollectionView.IsSynchronized;
			}
		}

		object IList.this[int index]
		{
			get
			{
				return this[index];
			}

			set
			{
				// Casts, then calls the typed setter, which always throws NotSupportedException.
				this[index] = (TViewModel)value;
			}
		}

		public event PropertyChangedEventHandler PropertyChanged
		{
			add
			{
				// Handlers are attached to the wrapped view, so they are raised by it rather than
				// by this wrapper.
				groupCollectionView.PropertyChanged += value;
			}
			remove
			{
				groupCollectionView.PropertyChanged -= value;
			}
		}

		public event CurrentChangingEventHandler CurrentChanging
		{
			add
			{
				groupCollectionView.CurrentChanging += value;
			}
			remove
			{
				groupCollectionView.CurrentChanging -= value;
			}
		}

		public event EventHandler CurrentChanged
		{
			add
			{
				groupCollectionView.CurrentChanged += value;
			}
			remove
			{
				groupCollectionView.CurrentChanged -= value;
			}
		}

		/// <summary>
		/// Raised only from GroupCollection_CollectionChanged, with view models in place of raw
		/// items.
		/// </summary>
		public event NotifyCollectionChangedEventHandler CollectionChanged;

		/// <summary>
		/// For Add, Remove and Move, the raw item is swapped for its view model so that listeners get
		/// view model objects. Only the first new or old item is translated, so these events are
		/// expected to carry a single item. Other actions are forwarded without change.
		/// </summary>
		private void GroupCollection_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			if (e.Action == NotifyCollectionChangedAction.Remove)
			{
				CollectionChanged?.Invoke(this, new NotifyCollectionChangedEventArgs(e.Action, (object)GetViewModel(e.OldItems[0] as TItem), e.OldStartingIndex));
			}
			else if (e.Action == NotifyCollectionChangedAction.Move)
			{
				// Move keeps both positions: NewStartingIndex goes in as the new index and
				// OldStartingIndex as the old one.
				CollectionChanged?.Invoke(this, new NotifyCollectionChangedEventArgs(e.Action, (object)GetViewModel(e.OldItems[0] as TItem), e.NewStartingIndex, e.OldStartingIndex));
			}
			else if (e.Action == NotifyCollectionChangedAction.Add)
			{
				CollectionChanged?.Invoke(this, new NotifyCollectionChangedEventArgs(e.Action, (object)GetViewModel(e.NewItems[0] as TItem), e.NewStartingIndex));
			}
			else
			{
				// Reset and Replace pass through unchanged, so any items they carry stay raw.
				CollectionChanged?.Invoke(this, e);
			}
		}

		public void Add(TViewModel item)
		{
			((ICollection<TItem>)groupCollectionView).Add(GetItem(item));
		}

		public void Clear()
		{
			throw new NotSupportedException();
		}

		public bool Contains(TViewModel item)
		{
			return ((ICollection<TItem>)groupCollectionView).Contains(GetItem(item));
		}

		public bool Contains(object item)
		{
			// Hard cast: an argument that is not a TViewModel throws InvalidCastException instead
			// of returning false.
			return ((ICollection<TItem>)groupCollectionView).Contains(GetItem((TViewModel)item));
		}

		public void CopyTo(TViewModel[] array, int arrayIndex)
		{
			throw new NotSupportedException();
		}

		public System.ComponentModel.ICollectionView CreateView()
		{
			// The wrapper is itself the ICollectionView, so it returns itself rather than a new
			// view.
			return this;
		}

		public IDisposable DeferRefresh()
		{
			return groupCollectionView.DeferRefresh();
		}

		public IEnumerator<TViewModel> GetEnumerator()
		{
			// Count is re-read on every step, and each element goes through the indexer, so
			// GetViewModel is called for every element of every enumeration.
			for (int i = 0; i < Count; i++)
			{
				yield return this[i];
			}
		}

		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}

		public IEnumerator<TViewModel> GetDataEnumerator()
		{
			// Walks the wrapped view's data enumerator, mapping each raw item to its view model
			// lazily as the caller advances.
			var enumerator = groupCollectionView.GetDataEnumerator();
			while (enumerator.MoveNext())
			{
				yield return GetViewModel(enumerator.Current);
			}
		}

		public void Insert(int index, TViewModel item)
		{
			((IList<TItem>)groupCollectionView).Insert(index, GetItem(item));
		}

		public bool MoveCurrentTo(object item)
		{
			return groupCollectionView.MoveCurrentTo(GetItem((TViewModel)item));
		}

		public bool MoveCurrentToFirst()
		{
			return groupCollectionView.MoveCurrentToFirst();
		}

		public bool MoveCurrentToLast()
		{
			return groupCollectionView.MoveCurrentToLast();
		}

		public bool MoveCurrentToNext()
		{
			return groupCollectionView.MoveCurrentToNext();
		}

		public bool MoveCurrentToPosition(int position)
		{
			return groupCollectionView.MoveCurrentToPosition(position);
		}

		public bool MoveCurrentToPrevious()
		{
			return groupCollectionView.MoveCurrentToPrevious();
		}

		public void Refresh()
		{
			groupCollectionView.Refresh();
			// The hook runs only after the wrapped view's Refresh returns.
			OnRefreshed();
		}

		protected virtual void OnRefreshed() { }

		public bool Remove(TViewModel item)
		{
			return ((ICollection<TItem>)groupCollectionView).Remove(GetItem(item));
		}

		public void RemoveAt(int index)
		{
			((IList<TItem>)groupCollectionView).RemoveAt(index);
		}

		public int IndexOf(TViewModel item)
		{
			return ((IList<TItem>)groupCollectionView).IndexOf(GetItem(item));
		}

		public void UpdateItem<TContext>(TViewModel item, TContext context, Action<TViewModel, TContext> updateAction)
		{
			throw new NotSupportedException();
		}

		/// <summary>
		/// Returns an empty enumeration if the item isn't a group
		/// If the item is a group it returns all child items. Henceforth the name GetChildren
		/// </summary>
		public IEnumerable<TViewModel> GetChildren(TViewModel groupItem)
		{
			// The group view model is cast to IItemContainer<TItem> to reach its raw group; each
			// raw child is then mapped to a view model.
			foreach (var viewModel in groupCollectionView.GetChildren(((Interfaces.IItemContainer<TItem>)groupItem).Item))
			{
				yield return GetViewModel(viewModel);
			}
		}

		int IList.Add(object value)
		{
			Add((TViewModel)value);
			// Returns whatever the wrapped IndexOf reports after the add, so the result is not a
			// fixed append position.
			return IndexOf((TViewModel)value);
		}

		public int IndexOf(object value)
		{
			return IndexOf((TViewModel)value);
		}

		void IList.Insert(int index, object value)
		{
			Insert(index, (TViewModel)value);
		}

		void IList.Remove(object value)
		{
			Remove((TViewModel)value);
		}

		void ICollection.CopyTo(System.Array array, int index)
		{
			// The array cast runs first, then the typed CopyTo throws NotSupportedException.
			CopyTo((TViewModel[])array, index);
		}
	}
}
