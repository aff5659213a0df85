/*
 * Backs a remove-duplicates dialog with one checkable ColumnItem per column of the active range,
 * all checked at first. Toggling HasHeaders fetches each caption again from
 * ExcelLib.GetSortHeading. IsAllSelected is a three-state master check. Setting it pushes the
 * value to every item, while changes to single items recompute it as true, false or null for a
 * mix. The _blockEventListening flag keeps that push from feeding back into the recomputation.
 * GetColumns returns the zero-based indexes of the checked columns.
 */
namespace Spreadsheet.ViewModels.Dialogs
{
    internal class RemoveDuplicatesViewModel : System.ComponentModel.INotifyPropertyChanged
    {
        private bool _hasHeaders;
        /// <summary>
        /// Starts true to match the items, which are all created checked.
        /// </summary>
        private System.Nullable<bool> _isAllSelected = true;
        /// <summary>
        /// Set while ApplyAllSelected writes to the items, so their IsChecked events are ignored.
        /// </summary>
        private bool _blockEventListening;
        private System.Collections.ObjectModel.ObservableCollection<ColumnItem> _columnItems;

        public bool HasHeaders
        {
            get { return _hasHeaders; }
            set
            {
                if (value != _hasHeaders)
                {
                    _hasHeaders = value;
                    UpdateColumnItems();
                    RaisePropertyChanged("HasHeaders");
                }
            }
        }

        public bool? IsAllSelected
        {
            get { return _isAllSelected; }
            set
            {
                if (value != _isAllSelected)
                {
                    _isAllSelected = value;
                    ApplyAllSelected();
                    RaisePropertyChanged("IsAllSelected");
                }
            }
        }

        public System.Collections.ObjectModel.ObservableCollection<ColumnItem> ColumnItems { get { return _columnItems; } }

        public RemoveDuplicatesViewModel()
        {
            _columnItems = new System.Collections.ObjectModel.ObservableCollection<ColumnItem>();
            // One item per column of the active range as it is when the dialog is built.
            int columns = ExcelLibInterop.ExcelLib.ActiveRange.ColumnsCount;
            for (int c = 0; c < columns; c++)
            {
                // _hasHeaders is still false here, so the first captions are the headings for data
                // without a header row.
                _columnItems.Add(new ColumnItem() { IsChecked = true, Caption = ExcelLibInterop.ExcelLib.GetSortHeading(c, _hasHeaders, false) });
                _columnItems[c].PropertyChanged += OnColumnItem_PropertyChanged;
            }
        }

        private void UpdateColumnItems()
        {
            for (int c = 0; c < _columnItems.Count; c++)
            {
                _columnItems[c].Caption = ExcelLibInterop.ExcelLib.GetSortHeading(c, _hasHeaders, false);
            }
        }

        private void OnColumnItem_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Caption changes also raise PropertyChanged and are ignored here.
            if (e.PropertyName != "IsChecked")
                return;
            if (_blockEventListening)
                return;

            int checked_cols = 0, unchecked_cols = 0;
            // The loop stops once both counts are non-zero, because the result is already mixed;
            // with checked, unchecked, checked it stops after two items.
            for (int i = 0; i < _columnItems.Count && unchecked_cols * checked_cols == 0; i++)
            {
                if (_columnItems[i].IsChecked)
                    checked_cols++;
                else
                    unchecked_cols++;
            }

            // Examples: three checked gives 3 and 0, so true; none checked gives 0 and 3, so
            // false; zero columns gives 0 and 0, so true.
            if (checked_cols * unchecked_cols != 0)
                _isAllSelected = null;
            else
                _isAllSelected = unchecked_cols == 0;

            RaisePropertyChanged("IsAllSelected");
        }

        private void ApplyAllSelected()
        {
            _blockEventListening = true;
            for (int k = 0; k < _columnItems.Count; k++)
            {
                // A null value counts as true, so setting the master check to null checks every
                // column while IsAllSelected stays null.
                _columnItems[k].IsChecked = _isAllSelected.GetValueOrDefault(true);
            }
            // Cleared only after every item is updated, so each IsChecked event raised in the loop
            // returned early.
            _blockEventListening = false;
        }

        /// <summary>
        /// Indexes are relative to the active range and come out in ascending order.
        /// </summary>
        internal System.Collections.Generic.List<int> GetColumns()
        {
            System.Collections.Generic.List<int> cols_list = new System.Collections.Generic.List<int>();
            for (int c = 0; c < _columnItems.Count; c++)
                if (_columnItems[c].IsChecked)
                    cols_list.Add(c);

            return cols_list;
        }

        /// <summary>
        /// One row of the dialog; it starts checked and notifies the owner through PropertyChanged
        /// when toggled.
        /// </summary>
        public class ColumnItem : System.ComponentModel.INotifyPropertyChanged
        {
            private bool _isChecked = true;
            private string _caption;

            public bool IsChecked
            {
                get { return _isChecked; }
                set
                {
                    if (value != _isChecked)
                    {
                        _isChecked = value;
                        RaisePropertyChanged("IsChecked");
                    }
                }
            }

            public string Caption
            {
                get { return _caption; }
                set
                {
                    if (value != _caption)
                    {
                        _caption = value;
                        RaisePropertyChanged("Caption");
                    }
                }
            }

            private void RaisePropertyChanged(string propertyName)
            {
                PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }

            public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        }

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        private void RaisePropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
        }
    }
}
