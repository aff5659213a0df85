using System;
using System.Collections.Generic;
using System.Linq;
using OfficeSuite.Organizer.Common.Data;
using Prism.Mvvm;

namespace OfficeSuite.Organizer.Wpf.DataVirtualization
{
    /// <summary>
    /// The selection of a virtualized list (OrganizerListView2): the focused item, the selected
    /// items filed by account and the selected group rows (level 0) apart. Selecting a group does
    /// not add its items; SelectGroupItemsRequested asks the list to do that.
    /// </summary>
    public class VirtualItemSelection : BindableBase
    {
        private readonly Dictionary<Account, HashSet<VirtualItem>> accountItems = new Dictionary<Account, HashSet<VirtualItem>>();
        private readonly HashSet<VirtualItem> selectedGroups = new HashSet<VirtualItem>();
        private VirtualItem selectedItem;

        public event EventHandler<EventArgs> SelectionChanged;

        public event EventHandler<VirtualItem> SelectGroupItemsRequested;

        public VirtualItem SelectedItem
        {
            get => selectedItem;
            set => SetProperty(ref selectedItem, value);
        }

        public bool HasSelectedGroups => selectedGroups.Count > 0;

        public bool HasSelectedItems => accountItems.Count > 0 || HasSelectedGroups;

        /// <summary>
        /// True when an item is focused and nothing else is selected: either no item is, or the
        /// only selected item is the focused one.
        /// </summary>
        public bool IsSingleSelection
        {
            get
            {
                var items = accountItems.Values.SelectMany(i => i).Take(2).ToArray();
                return SelectedItem != null && (items.Length == 0 || (items.Length == 1 && items[0] == SelectedItem));
            }
        }

        /// <summary>
        /// The selected items by account, copied, so callers may change the selection while they
        /// enumerate.
        /// </summary>
        public IEnumerable<KeyValuePair<Account, VirtualItem[]>> SelectedItemsSnapshot =>
            accountItems.Select(pair => new KeyValuePair<Account, VirtualItem[]>(pair.Key, pair.Value.ToArray())).ToArray();

        public IEnumerable<VirtualItem> GetSelectedGroups() => selectedGroups.ToArray();

        public void Add(VirtualItem item)
        {
            if (item.Level == 0)
            {
                selectedGroups.Add(item);
                return;
            }

            var account = item.ListItemId.Account;
            if (!accountItems.TryGetValue(account, out var items))
            {
                accountItems.Add(account, items = new HashSet<VirtualItem>());
            }

            items.Add(item);
        }

        /// <summary>
        /// An account whose last item goes leaves the selection.
        /// </summary>
        public void Remove(VirtualItem item)
        {
            if (item.Level == 0)
            {
                selectedGroups.Remove(item);
                return;
            }

            var account = item.ListItemId.Account;
            if (accountItems.TryGetValue(account, out var items) && items.Remove(item) && items.Count == 0)
            {
                accountItems.Remove(account);
            }
        }

        public bool Contains(VirtualItem item)
        {
            if (item.Level == 0)
            {
                return selectedGroups.Contains(item);
            }

            return accountItems.TryGetValue(item.ListItemId.Account, out var items) && items.Contains(item);
        }

        public void Clear()
        {
            accountItems.Clear();
            selectedGroups.Clear();
        }

        public void ExpandSelectedGroups()
        {
            foreach (var group in selectedGroups)
            {
                group.IsExpanded = true;
            }
        }

        /// <summary>
        /// One request a selected group, over a copy, so the handlers may select.
        /// </summary>
        public void SelectGroupItems()
        {
            foreach (var group in selectedGroups.ToArray())
            {
                SelectGroupItemsRequested?.Invoke(this, group);
            }
        }

        public void NotifyForSelectionChanged() => SelectionChanged?.Invoke(this, EventArgs.Empty);
    }
}
