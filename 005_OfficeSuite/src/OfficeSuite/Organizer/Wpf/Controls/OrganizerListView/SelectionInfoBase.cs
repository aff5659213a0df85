/*
 * Tracks a list view's selection, split into ordinary items and groups. Add and Remove route each
 * item by IsGroup: ordinary items go into per-account DataItems with a running count, and groups
 * go into a separate set. MailMessages, MailMessageGroups, Folders and Accounts read from the
 * per-account map, and the enumerating ones copy it with ToArray first. Add and Remove raise no
 * events, so callers signal changes through NotifyForSelectionChanged. SelectGroupItemsRequested
 * handlers do the actual group selection.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using OfficeSuite.Framework;
using OfficeSuite.Organizer.Common.Data;
using OfficeSuite.Organizer.Common.Interfaces;
using Prism.Mvvm;

namespace OfficeSuite.Organizer.Wpf.Controls.OrganizerListView
{
    public class SelectionInfoBase<T> : BindableBase, ISelectionInfo<T>
        where T : class, IListViewDataItem, IHasFolderId, IHasAccount
    {
        /// <summary>
        /// Holds one entry per account with at least one selected non-group item; Remove deletes an
        /// entry once its DataItems is empty.
        /// </summary>
        private Dictionary<Account, DataItems<T>> accountSelectionInfos =
            new Dictionary<Account, DataItems<T>>();

        private HashSet<T> selectedGroups = new HashSet<T>();
        /// <summary>
        /// Counts non-group items across all accounts. It changes only when DataItems.Add or Remove
        /// reports a change, so adding a duplicate or removing an absent item leaves it as is.
        /// </summary>
        private int count;
        private T selectedItem;

        public T SelectedItem
        {
            get
            {
                return this.selectedItem;
            }
            set
            {
                // SetProperty raises PropertyChanged only when the value actually changes.
                this.SetProperty(ref this.selectedItem, value);
            }
        }

        public IEnumerable<T> Groups
        {
            get
            {
                return this.selectedGroups;
            }
        }

        public event EventHandler<EventArgs> SelectionChanged;

        public event EventHandler<DataEventArgs<T>> SelectGroupItemsRequested;

        public void ExpandSelectedGroups()
        {
            foreach (var group in this.selectedGroups)
            {
                group.IsExpanded = true;
            }
        }

        public void SelectGroupItems(T group)
        {
            // Null and non-group items are ignored. This method only raises the event, so nothing
            // is selected unless a handler does it.
            if (group != null && group.IsGroup)
            {
                this.SelectGroupItemsRequested?.Invoke(this, new DataEventArgs<T>(group));
            }
        }

        public void SelectGroupItems()
        {
            foreach (var group in this.selectedGroups)
            {
                this.SelectGroupItems(group);
            }
        }

        public void NotifyForSelectionChanged()
        {
            this.SelectionChanged?.Invoke(this, EventArgs.Empty);
        }

        public void Add(T item)
        {
            var messageItem = item as T;

            if (!messageItem.IsGroup)
            {
                // A null Account makes this dictionary lookup throw ArgumentNullException.
                if (!this.accountSelectionInfos.ContainsKey(messageItem.Account))
                {
                    this.accountSelectionInfos.Add(messageItem.Account, new DataItems<T>(messageItem.Account));
                }

                if (this.accountSelectionInfos[messageItem.Account].Add(messageItem))
                {
                    this.count++;
                }
            }
            else
            {
                this.selectedGroups.Add(messageItem);
            }
        }

        public bool IsSingleSelection
        {
            // True when an item is selected and either no non-group items are tracked, or exactly
            // one is and it is the same instance as SelectedItem. Here == compares references
            // because T is a class.
            get => this.SelectedItem != null && (this.count == 0 || (this.count == 1 && this.MailMessages.First() == this.SelectedItem));
        }

        public bool HasSelectedMailMessages
        {
            get => this.count > 0;
        }

        public bool HasSelectedGroups
        {
            get => this.selectedGroups.Count > 0;
        }

        public bool HasSelectedItems
        {
            get => this.HasSelectedMailMessages || this.HasSelectedGroups;
        }

        public void Remove(T item)
        {
            var messageItem = item as T;

            if (!messageItem.IsGroup)
            {
                if (this.accountSelectionInfos.ContainsKey(messageItem.Account))
                {
                    if (this.accountSelectionInfos[messageItem.Account].Remove(messageItem))
                    {
                        this.count--;
                    }

                    // Dropping an emptied account keeps Accounts and the groupings free of
                    // accounts with nothing selected.
                    if (this.accountSelectionInfos[messageItem.Account].Count == 0)
                    {
                        this.accountSelectionInfos.Remove(messageItem.Account);
                    }
                }
            }
            else
            {
                this.selectedGroups.Remove(messageItem);
            }
        }

        public IEnumerable<Account> Accounts => this.accountSelectionInfos.Keys;

        public IEnumerable<IGrouping<Account, T>> MailMessageGroups
        {
            get
            {
                // ToArray snapshots the map, and below it the items, so these lazy iterators keep
                // working if the selection changes while a caller enumerates.
                foreach (var item in this.accountSelectionInfos.ToArray())
                {
                    yield return new Grouping<Account, T>(item.Key, item.Value.Items.ToArray());
                }
            }
        }

        public IEnumerable<T> MailMessages
        {
            get
            {
                foreach (var item in this.accountSelectionInfos.ToArray())
                {
                    foreach (var message in item.Value.Items.ToArray())
                    {
                        yield return message;
                    }
                }
            }
        }

        public IEnumerable<IGrouping<Account, int>> Folders
        {
            get
            {
                foreach (var item in this.accountSelectionInfos.ToArray())
                {
                    // Groups each account's selected folder ids as DataItems exposes them in
                    // FolderIds.
                    yield return new Grouping<Account, int>(item.Key, item.Value.FolderIds.ToArray());
                }
            }
        }

        public bool Contains(T message)
        {
            // An item without an account is never reported as contained.
            return message.Account != null && this.accountSelectionInfos.ContainsKey(message.Account) && this.accountSelectionInfos[message.Account].Contains(message);
        }

        /// <summary>
        /// Minimal IGrouping that pairs a key with a ready-made element sequence and enumerates
        /// that sequence as given.
        /// </summary>
        private class Grouping<TKey, TElement> : IGrouping<TKey, TElement>
        {
            private TKey key;
            private IEnumerable<TElement> elements;

            public Grouping(TKey key, IEnumerable<TElement> elements)
            {
                this.key = key;
                this.elements = elements;
            }

            public IEnumerator<TElement> GetEnumerator()
            {
                return this.elements.GetEnumerator();
            }

            System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
            {
                return this.GetEnumerator();
            }

            public TKey Key
            {
                get
                {
                    return this.key;
                }
            }
        }
    }
}
