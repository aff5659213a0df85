/*
 * Keeps a grouped collection view in step with an index of items by account and id, and creates
 * view models on demand. Add and Remove update accountItemCollection first and change the base
 * class's group view only when the index changes. The supplied factory creates a view model the
 * first time an item is requested, and the view model is cached until Remove drops that item.
 */
using System;
using System.Collections.Generic;
using OfficeSuite.Organizer.Common.Data;
using OfficeSuite.Organizer.Common.Interfaces;
using OfficeSuite.Organizer.Wpf.Interfaces;
using OfficeSuite.Organizer.Wpf.Controls;

namespace OfficeSuite.Organizer.Wpf.CollectionView
{
    public abstract class LazyLoadingViewModelGroupCollectionView<TViewModel, TItem, TGroup> :
        ViewModelBridgeGroupCollectionView<TViewModel, TItem, TGroup>
        where TViewModel : class, IItemContainer<TItem>, IListViewDataItem
        where TItem : class, IHasAccount, IHasId
        where TGroup : IGroup<TItem>, TItem
    {
        private readonly Func<TItem, TViewModel> viewModelFactory;

        public LazyLoadingViewModelGroupCollectionView(
            Func<TItem, TViewModel> viewModelFactory,
            List<TItem> sourceItems,
            IGroupObservable<TGroup> groupObservable,
            IGroupCollectionView<TItem, TGroup> groupCollection)
            : base(groupCollection, groupObservable)
        {
            // This constructor puts the initial items only into the index; it does not add them to
            // the group view.
            for (int i = 0; i < sourceItems.Count; i++)
            {
                this.accountItemCollection.Add(sourceItems[i]);
            }

            this.viewModelFactory = viewModelFactory;
        }

        protected AccountItemCollection<TItem> accountItemCollection { get; } = new AccountItemCollection<TItem>();

        /// <summary>
        /// The cache is keyed by item, and Remove drops entries, so an item that is removed and
        /// added again gets a fresh view model.
        /// </summary>
        protected Dictionary<TItem, TViewModel> itemViewModelMap { get; } = new Dictionary<TItem, TViewModel>();

        protected override TViewModel GetViewModel(TItem message)
        {
            TViewModel viewModel = null;
            // A null item returns null and is not cached.
            if (message != null)
            {
                if (!this.itemViewModelMap.ContainsKey(message))
                {
                    viewModel = this.viewModelFactory(message);
                    this.itemViewModelMap.Add(message, viewModel);
                }
                else
                {
                    viewModel = this.itemViewModelMap[message];
                }
            }

            return viewModel;
        }

        public void Remove(Account account, int messageId)
        {
            var item = this.accountItemCollection.Remove(account, messageId);
            if (item != null)
            {
                this.itemViewModelMap.Remove(item);
                this.groupCollectionView.Remove(item);
            }
        }

        public void Add(TItem message)
        {
            // The group view receives the item only when the index Add returns true.
            if (this.accountItemCollection.Add(message))
            {
                this.groupCollectionView.Add(message);
            }
        }

        public bool Contains(Account account, int messageId)
        {
            return this.accountItemCollection.TryGetValue(account, messageId, out _);
        }

        public void SetSelectedItemId(Account account, int id)
        {
            var itemFound = false;

            var model = this.accountItemCollection.TryGetValue(account, id, out var item);

            if (model)
            {
                this.groupCollectionView.MoveCurrentTo(item);
                itemFound = true;
            }

            // When the id is not found and the view holds more than one entry, the current
            // position moves to index 1, the second entry. With one entry or none the position
            // stays as it is.
            if (!itemFound && this.groupCollectionView.Count > 1)
            {
                this.groupCollectionView.MoveCurrentToPosition(1);
            }
        }
    }
}
