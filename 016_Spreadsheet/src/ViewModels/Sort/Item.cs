/*
 * Holds the state of one sort level row in the sort dialog. The row holds the chosen row or column
 * to sort by, the sort type, the order and, for color sorts, the chosen color. Selection changes
 * cascade: choosing a new column or sort type rebuilds the color list from ExcelLib, and a new
 * sort type also rebuilds the order list, resetting both selections to their first entries.
 * Changes are raised through PropertyChanged so the bound view can refresh its combo boxes. The
 * copy constructor lets a level be duplicated with its own lists but the same selected entries.
 */
using ExcelLibInterop;
using QuareFen.Localization.Resources;
using OfficeSuite.Localization.Resources;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Media;

namespace Spreadsheet.ViewModels.Sort
{
    internal class Item : INotifyPropertyChanged
    {
        /// <summary>
        /// Candidate rows or columns; SortItems keeps SelectedItem in step when this list is
        /// replaced.
        /// </summary>
        private List<SortItem> _sortItems = null;
        private SortItem _selectedItem;
        private List<ColorOrIconItem> _colorOrIconItems = null;
        private ColorOrIconItem _selectedColorOrIconItem;
        private SortTypeItem _selectedSortTypeItem;
        private string _label;
        private int _rowNumber;

        #region Custom List support
        /// <summary>
        /// Gets the index of the row/column that contains the selected custom list (if any).
        /// </summary>
        public int CustomListColumn { get; init; } = -1;

        /// <summary>
        /// Gets the index of the conditional formatting icon used for sorting.
        /// If not set it will be -1.
        /// </summary>
        public int CfIconIdx { get; internal set; } = -1;
        #endregion Custom List support

        #region Constructors
        public Item()
        {
        }

        /// <summary>
        /// Copies each list shallowly, so the copy holds the same entry objects and the selections
        /// below point at the same objects as in other. The copy's lists can then be changed
        /// without affecting other. other must have a non-null SortItems list with at least one
        /// entry and a non-null label.
        /// </summary>
        public Item(Item other)
        {
            _sortItems = new List<SortItem>(other.SortItems);
            if (other._selectedItem != null)
            {
                // IndexOf finds the selection's position in other's list, and the copy holds the
                // same object at that position.
                _selectedItem = _sortItems[other.SortItems.IndexOf(other._selectedItem)];
            }
            else
            {
                // With nothing selected in other, the copy selects the first sort item.
                _selectedItem = _sortItems[0];
            }

            _colorOrIconItems = new List<ColorOrIconItem>(other._colorOrIconItems);
            if (other._selectedColorOrIconItem != null)
            {
                _selectedColorOrIconItem = _colorOrIconItems[other._colorOrIconItems.IndexOf(other._selectedColorOrIconItem)];
            }

            // Copies the label text into a new string; a null label throws here.
            _label = new string(other._label.ToCharArray());
            _rowNumber = other._rowNumber;

            CfIconIdx = other.CfIconIdx;

            OrderItems = new List<OrderItem>(other.OrderItems);
            if (other.SelectedOrderItem != null)
            {
                // Same position mapping as the sort item selection; with no selected order the
                // copy leaves SelectedOrderItem null.
                SelectedOrderItem = OrderItems[other.OrderItems.IndexOf(other.SelectedOrderItem)];
            }

            SortTypeItems = new List<SortTypeItem>(other.SortTypeItems);
            if (other._selectedSortTypeItem != null)
            {
                _selectedSortTypeItem = SortTypeItems[other.SortTypeItems.IndexOf(other._selectedSortTypeItem)];
            }

            // The setter replaces the list copied above with a new shallow copy and raises
            // PropertyChanged. In the constructor no handler is attached yet.
            ColorOrIconItems = new List<ColorOrIconItem>(other.ColorOrIconItems);
            if (other._selectedColorOrIconItem != null)
            {
                _selectedColorOrIconItem = ColorOrIconItems[other.ColorOrIconItems.IndexOf(other._selectedColorOrIconItem)];
            }
        }
        #endregion

        #region INotifyPropertyChanged Members
        public event PropertyChangedEventHandler PropertyChanged;
        #endregion

        #region Properties
        public string Label
        {
            get { return _label; }
            set
            {
                // Raises PropertyChanged only on a real change, so rebinding the same value causes
                // no refresh.
                if (_label != value)
                {
                    _label = value;
                    NotifyPropertyChanged(nameof(Label));
                }
            }
        }

        public int RowNumber
        {
            get
            {
                return _rowNumber;
            }
            set
            {
                if (_rowNumber != value)
                {
                    _rowNumber = value;
                    NotifyPropertyChanged(nameof(RowNumber));
                }
            }
        }

        public List<ColorOrIconItem> ColorOrIconItems
        {
            get { return _colorOrIconItems; }
            set
            {
                if (_colorOrIconItems != value)
                {
                    _colorOrIconItems = value;
                    NotifyPropertyChanged(nameof(ColorOrIconItems));
                }
            }
        }

        public ColorOrIconItem SelectedColorOrIconItem
        {
            get { return _selectedColorOrIconItem; }
            set
            {
                if (_selectedColorOrIconItem != value)
                {
                    _selectedColorOrIconItem = value;
                    NotifyPropertyChanged(nameof(SelectedColorOrIconItem));
                }
            }
        }

        public SortItem SelectedItem
        {
            get { return _selectedItem; }
            set
            {
                // Reference comparison, so re-selecting the same entry skips the color rebuild.
                if (_selectedItem != value)
                {
                    _selectedItem = value;
                    NotifyPropertyChanged(nameof(SelectedItem));
                    // The available font or fill colors depend on which row or column is sorted,
                    // so they are read again for the new selection.
                    UpdateColorItems();
                }
            }
        }

        public bool Order { get; set; }

        public string CustomList { get; init; }

        /// <summary>
        /// Yields the custom list only when the sorted row or column is the one that holds it and
        /// the type is plain text; otherwise null. For example, with CustomListColumn 2, selecting
        /// the item whose Index is 3 gives null. A null SelectedSortTypeItem also gives null,
        /// because the pattern does not match null.
        /// </summary>
        public string CustomListToApply
        {
            get
            {
                if (SelectedItem == null || SelectedItem.Index != CustomListColumn ||
                    SelectedSortTypeItem is not { SortType: SortType.NormalText })
                {
                    return null;
                }

                return CustomList;
            }
        }

        public List<SortItem> SortItems
        {
            get { return _sortItems; }
            internal set
            {
                if (_sortItems != value)
                {
                    _sortItems = value;
                    if (_sortItems == null)
                    {
                        SelectedItem = null;
                    }
                    else if (SelectedItem != null)
                    {
                        // Picks the entry at the position given by the old selection's Index, so a
                        // list whose positions do not match the Index values would select a
                        // different entry.
                        SelectedItem = SortItems[SelectedItem.Index];
                    }

                    NotifyPropertyChanged(nameof(SortItems));
                }
            }
        }

        public OrderItem SelectedOrderItem { get; set; }

        public List<OrderItem> OrderItems { get; internal set; } = null;

        public SortTypeItem SelectedSortTypeItem
        {
            get { return _selectedSortTypeItem; }
            set
            {
                if (value != _selectedSortTypeItem)
                {
                    _selectedSortTypeItem = value;
                    // NeedPickCombo and IsColumnEditable are computed from the sort type, so they
                    // are raised as well for the view to re-read them.
                    NotifyPropertyChanged(nameof(SelectedSortTypeItem));
                    NotifyPropertyChanged(nameof(NeedPickCombo));
                    NotifyPropertyChanged(nameof(IsColumnEditable));
                    UpdateColorItems();
                    // Colors are rebuilt before orders; each rebuild resets its own selection to
                    // the first entry.
                    UpdateOrderItems();
                }
            }
        }

        public List<SortTypeItem> SortTypeItems { get; internal set; } = null;

        /// <summary>
        /// Only a custom list sort locks the column choice; with no type selected the column stays
        /// editable.
        /// </summary>
        public bool IsColumnEditable => SelectedSortTypeItem?.SortType is not SortType.CustomList;

        /// <summary>
        /// Needs a selected sort type; reading it while SelectedSortTypeItem is null throws.
        /// </summary>
        public bool NeedPickCombo => SelectedSortTypeItem.SortType == SortType.FontColorSort || SelectedSortTypeItem.SortType == SortType.CellColorSort;
        #endregion

        #region Methods

        protected void NotifyPropertyChanged(string property)
        {
            this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(property));
        }

        /// <summary>
        /// Replaces the order list to suit the current sort type and always selects its first
        /// entry.
        /// </summary>
        internal void UpdateOrderItems()
        {
            if (SelectedSortTypeItem == null || SelectedSortTypeItem.SortType == SortType.NormalText ||
                SelectedSortTypeItem.SortType is SortType.CustomList)
            {
                // Text and custom list sorts, and the case with no type selected, offer A to Z
                // (true) and Z to A (false).
                OrderItems = new List<OrderItem>()
                {
                    new OrderItem(OfficeStrings.AtoZItem, true),
                    new OrderItem(OfficeStrings.ZtoAItem, false)
                };
            }
            else
            {
                // Color sorts offer putting the chosen color on top (true) or on the bottom
                // (false).
                OrderItems = new List<OrderItem>()
                {
                    new OrderItem(OfficeStrings.PutColorOnTop, true),
                    new OrderItem(OfficeStrings.PutColorOnBottom, false)
                };
            }

            // OrderItems and SelectedOrderItem are auto-properties without change notification, so
            // both are raised here by hand.
            NotifyPropertyChanged(nameof(OrderItems));
            SelectedOrderItem = OrderItems[0];
            NotifyPropertyChanged(nameof(SelectedOrderItem));
        }

        internal void UpdateColorItems()
        {
            var newColorItems = new List<ColorOrIconItem>();
            // Text, custom list or no type needs no color choice, so the list is cleared and the
            // selection set to null.
            if (SelectedSortTypeItem == null || SelectedSortTypeItem.SortType == SortType.NormalText ||
                SelectedSortTypeItem.SortType is SortType.CustomList)
            {
                ColorOrIconItems = newColorItems;
                SelectedColorOrIconItem = null;
                return;
            }

            if (SelectedSortTypeItem.SortType == SortType.FontColorSort)
            {
                if (_selectedItem != null)
                {
                    // Asks for the font colors found in the selected row when sorting by rows, or
                    // in the selected column otherwise.
                    ColorsForSort colors = ExcelLib.GetCellFontColorsForSort(_selectedItem.IsByRows? _selectedItem.CellAddress.Row : _selectedItem.CellAddress.Col, _selectedItem.IsByRows);
                    if (colors.HasNoColor)
                    {
                        // The automatic, no-color entry goes first when some cells have no
                        // explicit font color.
                        newColorItems.Add(new ColorOrIconItem(Colors.Transparent, SharedStrings.Generic_NoColorsAutomatic));
                    }
                    foreach (Color color in colors.Colors)
                    {
                        newColorItems.Add(new ColorOrIconItem(color, string.Empty));
                    }
                }
                else
                {
                    // Without a selected row or column, only the automatic entry is offered.
                    newColorItems.Add(new ColorOrIconItem(Colors.Transparent, SharedStrings.Generic_NoColorsAutomatic));
                }
            }
            else if (SelectedSortTypeItem.SortType == SortType.CellColorSort)
            {
                if (_selectedItem != null)
                {
                    // Cell color sorts read fills rather than plain colors, so each entry wraps a
                    // SortFill in a ColorListEntry.
                    ColorsForSort colors = ExcelLib.GetCellColorsForSort(_selectedItem.IsByRows ? _selectedItem.CellAddress.Row : _selectedItem.CellAddress.Col, _selectedItem.IsByRows, SortColorsOrder.Fill);
                    if (colors.HasNoColor)
                    {
                        newColorItems.Add(new ColorOrIconItem(Colors.Transparent, SharedStrings.miNoFill));
                    }

                    foreach (SortFill fill in colors.Fills)
                    {
                        newColorItems.Add(new ColorOrIconItem(new ColorListEntry(fill)));
                    }
                }
                else
                {
                    newColorItems.Add(new ColorOrIconItem(Colors.Transparent, SharedStrings.miNoFill));
                }
            }

            // The setter raises PropertyChanged; then the first entry becomes the selection, which
            // is the no-color entry when it is present.
            ColorOrIconItems = newColorItems;
            SelectedColorOrIconItem = ColorOrIconItems[0];
        }

        #endregion
    }
}
