/*
 * Presents an inner group collection view of items as a view of view-models, mapping outward with
 * the abstract GetViewModel and inward by reading each view-model's Item. Reads, navigation and
 * refresh pass straight through, so positions match the inner view one to one. The inner
 * CollectionChanged is re-raised from this object with items mapped, while the property and
 * currency events are subscribed on the inner view directly. Sort and group descriptions and
 * Groups are null, and clearing, copying, setting by index and UpdateItem throw
 * NotSupportedException.
 */
using OfficeSuite.Organizer.Wpf.Interfaces;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Globalization;

namespace OfficeSuite.Organizer.Wpf.CollectionViews
{
    public abstract class ViewModelBridgeGroupCollectionView<TViewModel, TItem, TGroup>
        : IGroupCollectionView<TViewModel, TGroup>
        where TViewModel : class, IItemContainer<TItem>
        where TItem : class
    {
        protected readonly IGroupCollectionView<TItem, TGroup> groupCollectionView;

        /// <summary>
        /// Called on every indexer read, enumeration step and mapped notice; nothing here caches
        /// its result.
        /// </summary>
        protected abstract TViewModel GetViewModel(TItem item);

        public ViewModelBridgeGroupCollectionView(IGroupCollectionView<TItem, TGroup> groupCollection)
        {
            this.groupCollectionView = groupCollection;
            // Every inner change is re-raised through GroupCollection_CollectionChanged, so
            // subscribers of this view get notices with this object as sender.
            groupCollection.CollectionChanged += GroupCollection_CollectionChanged;
        }

        public TViewModel this[int index]
        {
            get => GetViewModel(groupCollectionView[index]);
            // Setting by index throws; changes go through Add, Insert and Remove instead.
            set => throw new NotSupportedException();
        }

        /// <summary>
        /// Unwraps a view-model to its item; a null view-model yields null, which is then passed on
        /// to the inner view.
        /// </summary>
        private TItem GetItem(TViewModel viewModel)
        {
            IItemContainer<TItem> container = viewModel;
            if (container == null)
                return default;
            return container.Item;
        }

        public int Count => groupCollectionView.Count;

        public bool IsReadOnly => groupCollectionView.IsReadOnly;
        public CultureInfo Culture { get => groupCollectionView.Culture; set => groupCollectionView.Culture = value; }

        public IEnumerable SourceCollection => groupCollectionView.SourceCollection;
        public Predicate<object> Filter { get => groupCollectionView.Filter; set => groupCollectionView.Filter = value; }
        /// <summary>
        /// Filter still forwards to the inner view even though CanFilter reports false.
        /// </summary>
        public bool CanFilter => false;
        /// <summary>
        /// These return null rather than empty collections.
        /// </summary>
        public SortDescriptionCollection SortDescriptions => null;
        public bool CanSort => groupCollectionView.CanSort;
        public bool CanGroup => groupCollectionView.CanGroup;
        public ObservableCollection<GroupDescription> GroupDescriptions => null;
        public ReadOnlyObservableCollection<object> Groups => null;
        public bool IsEmpty => groupCollectionView.IsEmpty;
        /// <summary>
        /// The inner current item is cast to TItem, which throws if it is some other type, before
        /// being mapped.
        /// </summary>
        public object CurrentItem => GetViewModel((TItem)groupCollectionView.CurrentItem);
        public int CurrentPosition => groupCollectionView.CurrentPosition;
        public bool IsCurrentAfterLast => groupCollectionView.IsCurrentAfterLast;
        public bool IsCurrentBeforeFirst => groupCollectionView.IsCurrentBeforeFirst;

        /// <summary>
        /// Handlers are attached to the inner view itself, so the sender they see is whatever the
        /// inner view passes, unlike CollectionChanged, which this class re-raises.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged
        {
            add
            {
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
        public event NotifyCollectionChangedEventHandler CollectionChanged;

        /// <summary>
        /// Add, Remove and Move notices are rebuilt to carry a view-model in place of the raw item. Only
        /// the first new or old item is mapped, so single-item changes are assumed. Every other notice
        /// passes through unchanged and still holds raw items.
        /// </summary>
        private void GroupCollection_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.Action == NotifyCollectionChangedAction.Remove)
            {
                // The view-model in the notice comes from a new GetViewModel call for the removed
                // item.
                CollectionChanged?.Invoke(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Remove, GetViewModel(e.OldItems[0] as TItem), e.OldStartingIndex));
            }
            else if (e.Action == NotifyCollectionChangedAction.Move)
            {
                CollectionChanged?.Invoke(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Move, GetViewModel(e.OldItems[0] as TItem), e.NewStartingIndex, e.OldStartingIndex));
            }
            else if (e.Action == NotifyCollectionChangedAction.Add)
            {
                CollectionChanged?.Invoke(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, GetViewModel(e.NewItems[0] as TItem), e.NewStartingIndex));
            }
            else
            {
                CollectionChanged?.Invoke(this, e);
            }
        }

        public void Add(TViewModel item)
        {
            groupCollectionView.Add(GetItem(item));
        }

        public void Clear()
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Assumes the inner view also implements ICollection&lt;TItem&gt;; otherwise the cast
        /// throws InvalidCastException.
        /// </summary>
        public bool Contains(TViewModel item)
        {
            return ((ICollection<TItem>)groupCollectionView).Contains(GetItem(item));
        }

        public bool Contains(object item)
        {
            // The argument must be a TViewModel or null; any other type throws at the cast.
            return ((ICollection<TItem>)groupCollectionView).Contains(GetItem((TViewModel)item));
        }

        public void CopyTo(TViewModel[] array, int arrayIndex)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// The bridge is its own view, so no separate view object is made.
        /// </summary>
        public ICollectionView CreateView()
        {
            return this;
        }

        public IDisposable DeferRefresh()
        {
            return groupCollectionView.DeferRefresh();
        }

        /// <summary>
        /// Count is read on every step, and each element is built by the indexer through
        /// GetViewModel.
        /// </summary>
        public IEnumerator<TViewModel> GetEnumerator()
        {
            for (int i = 0; i < Count; i++)
            {
                yield return this[i];
            }
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        /// <summary>
        /// Maps each item of the inner view's data enumerator lazily.
        /// </summary>
        public IEnumerator<TViewModel> GetDataEnumerator()
        {
            var dataCollectionEnumerator = groupCollectionView.GetDataEnumerator();
            while (dataCollectionEnumerator.MoveNext())
            {
                yield return GetViewModel(dataCollectionEnumerator.Current);
            }
        }

        public void Insert(int index, TViewModel item)
        {
            groupCollectionView.Insert(index, GetItem(item));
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
        }

        public bool Remove(TViewModel item)
        {
            return groupCollectionView.Remove(GetItem(item));
        }

        /// <summary>
        /// The index is a position in the inner view, which matches this view's positions one to
        /// one.
        /// </summary>
        public void RemoveAt(int index)
        {
            groupCollectionView.RemoveAt(index);
        }

        public int IndexOf(TViewModel item)
        {
            return groupCollectionView.IndexOf(GetItem(item));
        }

        public void UpdateItem<TContext>(TViewModel item, TContext context, Action<TViewModel, TContext> updateAction)
        {
            throw new NotSupportedException();
        }

        public IEnumerable<TViewModel> GetChildren(TViewModel groupItem)
        {
            // Enumeration is deferred, so a null groupItem throws only when the first child is
            // requested.
            var children = groupCollectionView.GetChildren(groupItem.Item);
            foreach (var child in children)
            {
                yield return GetViewModel(child);
            }
        }
    }
}
