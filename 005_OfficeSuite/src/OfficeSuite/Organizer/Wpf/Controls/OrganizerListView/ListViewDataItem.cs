/*
 * Wraps an item for the organizer list view. When the item is a group, IsExpanded mirrors the
 * group's own flag: the flag is copied once at construction and written back whenever the setter
 * changes it. Items that are not groups keep the flag only locally.
 */
using System.ComponentModel;
using OfficeSuite.Organizer.Wpf.CollectionView;
using OfficeSuite.Organizer.Wpf.Interfaces;
using Prism.Mvvm;

namespace OfficeSuite.Organizer.Wpf.Controls.OrganizerListView
{
    public abstract class ListViewDataItem<T> : BindableBase, IListViewDataItem, INotifyPropertyChanged,
        IItemContainer<T> where T : notnull
    {
        private bool isExpanded;

        protected ListViewDataItem(T item)
        {
            Item = item;
            if (Item is IGroup group)
            {
                isExpanded = group.IsExpanded;
            }
        }

        public T Item { get; }

        public bool IsGroup => Item is IGroup;

        public bool IsExpanded
        {
            get => isExpanded;
            set
            {
                // SetProperty returns false for an unchanged value, so the group is written, and
                // PropertyChanged raised, only on a real change.
                if (SetProperty(ref isExpanded, value))
                {
                    if (Item is IGroup group)
                    {
                        group.IsExpanded = value;
                    }
                }
            }
        }
    }
}
