/*
 * Holds one row of a virtualized tree list (its depth, identifier, sort keys and lazily assigned
 * data) and orders such rows for sorting. VirtualItem raises PropertyChanged for Data, IsExpanded
 * and Position only when the new value differs from the stored one. VirtualItemComparer compares
 * primary keys first, then tree level, then secondary keys, but only when a second sort was
 * supplied and both items carry secondary keys.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using OfficeSuite.Organizer.Core.Data;

namespace OfficeSuite.Organizer.Wpf.DataVirtualization
{
    public sealed class VirtualItem : IDataItem, INotifyPropertyChanged
    {
        private object data;
        private bool isExpanded;
        private Position position;
		

		/// <summary>
		/// Chains to the four-argument constructor first, then sets the expansion state, which
		/// otherwise defaults to false.
		/// </summary>
		public VirtualItem(int level, ListItemId uniqueId, IComparable[] primaryKeys, IComparable[] secondaryKeys, bool isExpanded) : 
			this(level, uniqueId, primaryKeys, secondaryKeys)
		{
            this.isExpanded = isExpanded;
        }

        public VirtualItem(int level, ListItemId uniqueId, IComparable[] primaryKeys, IComparable[] secondaryKeys)
        {
            Level = level;
            ListItemId = uniqueId;
            PrimaryKeys = primaryKeys;
            SecondaryKeys = secondaryKeys;
        }

        /// <summary>  
        ///  Stores the object
        /// </summary>  
        public object Data
        {
            get => data;
            set
            {
                // Data is typed object, so this is reference inequality: two separately boxed
                // equal values still count as a change and raise the event.
                if (value != data)
                {
                    data = value;
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Data)));
                }
            }
        }

        /// <summary>  
        ///  Gets the index keys (whether this is a root or leaf node)
        /// </summary>  
        public IComparable[] PrimaryKeys { get; private set; }

        /// <summary>  
        ///  Gets the key used to determine the relative position of this node amongst siblings
        /// </summary>  
        public IComparable[] SecondaryKeys { get; private set; }

        /// <summary>
        /// Replaces both key arrays without raising PropertyChanged, so bindings are not told about
        /// key changes made here.
        /// </summary>
        internal void UpdateKeys(IComparable[] primary, IComparable[] secondary)
        {
            PrimaryKeys = primary;
            SecondaryKeys = secondary;
        }

        /// <summary>  
        ///  The zero-based tree depth level of this node
        /// </summary>  
        public int Level { get; }

        /// <summary>  
        ///  A unique identifier for the item
        /// </summary>  
        public ListItemId ListItemId { get; }

        public event PropertyChangedEventHandler PropertyChanged;

        public bool IsExpanded
        {
            get => isExpanded;
            set
            {
                if (isExpanded != value)
                {
                    isExpanded = value;
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(IsExpanded)));
                }
            }
        }

        public Position Position
        {
            get => position;
            set
            {
                if (position != value)
                {
                    position = value;
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Position)));
                }
            }
        }
    }

    public sealed class VirtualItemComparer : Comparer<VirtualItem>
    {
        private readonly ComparablesComparer primarySortComparer;
        private readonly SecondarySortLookupComparer secondarySortComparer;

        public VirtualItemComparer(Sort[] sorts)
        {
            // Exactly one or two sorts are accepted; null, an empty array or three or more sorts
            // all throw.
            if (sorts == null || sorts.Length < 1 || sorts.Length > 2)
            {
                throw new InvalidOperationException("There can be either 1 or 2 different sorts.");
            }

            // The first sort's properties drive the primary-key comparison in every case.
            primarySortComparer = new ComparablesComparer(sorts[0].SortProperties);

            if (sorts.Length == 2)
            {
                // Built from both sorts' properties; with a single sort this stays null and
                // Compare skips the secondary step.
                secondarySortComparer = new SecondarySortLookupComparer(sorts[0].SortProperties, sorts[1].SortProperties);
            }
        }

        public override int Compare(VirtualItem x, VirtualItem y)
        {
            // Example: a parent at level 0 and its child at level 1 with equal primary keys
            // compare as 0 here, so the level step gives 0.CompareTo(1) < 0 and the parent sorts
            // first.
            var order = primarySortComparer.Compare(x.PrimaryKeys, y.PrimaryKeys);
            if (order == 0)
            {
                order = x.Level.CompareTo(y.Level);

                // If either item has null secondary keys, items with equal primary keys and level
                // compare as equal.
                if (order == 0 && secondarySortComparer != null &&
                    x.SecondaryKeys != null && y.SecondaryKeys != null)
                {
                    order = secondarySortComparer.Compare(x.SecondaryKeys, y.SecondaryKeys);
                }
            }

            return order;
        }
    }
}
