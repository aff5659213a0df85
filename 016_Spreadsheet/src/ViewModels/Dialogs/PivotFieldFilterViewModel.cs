/*
 * Runs the pivot field filter dialog for one pivot cell. It loads the field's filter items from
 * ExcelLib and builds a list with a select-all row first and one row per item. It shows that list
 * through a WPF collection view, narrowed by FilterText. Three counters track how many visible
 * rows are checked, unchecked and shown. ValuesFilter rebuilds them on each view refresh,
 * SetCheckState keeps them current as rows change, and UpdateAllValuesItem then sets the
 * select-all row and whether OK is enabled. Commands write the row states back as a new filter,
 * clear the field's filter, sort its labels or check only one row. Choosing another SelectedField
 * reloads everything for that field.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
#pragma warning disable CS0618
using System.Windows.Data;
#pragma warning restore CS0618
using System.Windows.Input;
using ExcelLibInterop;
using Spreadsheet.ViewModels.SideBars.PivotTables;

namespace Spreadsheet.ViewModels.Dialogs;

public class PivotFieldFilterViewModel : INotifyPropertyChanged
{

    public event PropertyChangedEventHandler PropertyChanged;

    CellAddress _cell;
    PivotFieldFilterData _data;

    bool _isFilterOkEnabled;

    SelectAllPivotFieldFilter _allValues;

    public PivotFieldFilterViewModel(CellAddress cell)
    {
        _cell = cell;
        _data = ExcelLib.GetPivotFilterData(cell);

        // The field list comes from the rows area when the filtered field is in it, and from the
        // columns area otherwise.
        if (ViewModelsFactory.PivotTableSideBarViewModel.PivotFields.RowsViewModel.HasField(_data.FieldId))
        {
            AvailableFields = ViewModelsFactory.PivotTableSideBarViewModel.PivotFields.RowsViewModel.FieldsWithoutValuesField;
        }
        else
        {
            AvailableFields = ViewModelsFactory.PivotTableSideBarViewModel.PivotFields.ColumnsViewModel.FieldsWithoutValuesField;
        }

        // Set through the backing field so that UpdateOnSelectedFieldChange, which would reload
        // the data, does not run during construction.
        _selectedField = AvailableFields.Find(c => c.Index == _data.FieldId.ToString()); 

        List<PivotFieldFilter> entries = new List<PivotFieldFilter>();
        _allValues = new SelectAllPivotFieldFilter(this, true);
        entries.Add(_allValues);

        _checkedItemsCount = 0;
        _uncheckedItemsCount = 0;
        _totalItemsCount = 0;

        foreach (FilterItem f in _data.FilterData)
        {
            // Position is the count before adding, so the first value row gets 1 and the
            // select-all row keeps 0.
            entries.Add(new PivotFieldFilter(this, f.IsChecked, f.Title) { Position = entries.Count });
            if (f.IsChecked)
            {
                _checkedItemsCount++;
            }
            else
            {
                _uncheckedItemsCount++;
            }
        }

        // Any unchecked item means a multi-choice filter is already in place, which turns on
        // CanClearFilter.
        _hasMultiChoiceFilter = _uncheckedItemsCount > 0;

        FilteredMultiChoiceEntries = entries;
        FilteredEntries = CollectionViewSource.GetDefaultView(FilteredMultiChoiceEntries);
        // The counts are cleared before Filter is assigned because assigning it refreshes the
        // view, and ValuesFilter adds each visible row to the counts again from zero.
        _checkedItemsCount = 0;
        _uncheckedItemsCount = 0;
        _totalItemsCount = 0;
        FilteredEntries.Filter = ValuesFilter;

        UpdateAllValuesItem();
    }

    List<PivotFieldFilter> _entries;
    public List<PivotFieldFilter> FilteredMultiChoiceEntries
    {
        get
        {
            return _entries;
        }
        internal set
        {
            if (value != _entries)
            {
                _entries = value;
                RaisePropertyChanged("FilteredMultiChoiceEntries");
            }
        }
    }

    public ICollectionView FilteredEntries { get; set; }

    string _filterText = null;
    /// <summary>
    /// A new text clears the counts, refreshes the view so ValuesFilter recounts only the rows that
    /// match, and then updates the select-all row for that result.
    /// </summary>
    public string FilterText
    {
        get
        {
            return _filterText;
        }
        set
        {
            if (value != _filterText)
            {
                _filterText = value;
                RaisePropertyChanged("FilterText");

                _checkedItemsCount = 0;
                _uncheckedItemsCount = 0;
                _totalItemsCount = 0;

                FilteredEntries.Refresh();

                UpdateAllValuesItem();
            }
        }
    }

    public bool IsFilterOkEnabled
    {
        get { return _isFilterOkEnabled; }
        set
        {
            if (value != _isFilterOkEnabled)
            {
                _isFilterOkEnabled = value;
                RaisePropertyChanged("IsFilterOkEnabled");
            }
        }
    }


    private void RaisePropertyChanged(string v)
    {
        if (PropertyChanged != null)
        {
            PropertyChanged(this, new PropertyChangedEventArgs(v));
        }
    }

    /// <summary>
    /// Example: three visible rows, one checked and two unchecked, gives a select-all of null and
    /// OK enabled. When no visible rows are shown, the counts are 0 and 0, which equal each other,
    /// so OK is disabled and select-all is false.
    /// </summary>
    private void UpdateAllValuesItem()
    {
        if (string.IsNullOrEmpty(_filterText))
        {
            // The select-all caption depends on whether a search text is applied.
            _allValues.DisplayText = OfficeSuite.Localization.Resources.OfficeStrings.SelectAllValue;
        }
        else
        {
            _allValues.DisplayText = OfficeSuite.Localization.Resources.OfficeStrings.SelectAllSelectedValues;
        }

        if (_uncheckedItemsCount == _totalItemsCount)
        {
            IsFilterOkEnabled = false;
            _allValues.SetChecked(false);
        }
        else if (_checkedItemsCount == _totalItemsCount)
        {
            IsFilterOkEnabled = true;
            _allValues.SetChecked(true);
        }
        else
        {
            IsFilterOkEnabled = true;
            _allValues.SetChecked(null);
        }
    }

    int _checkedItemsCount = 0;
    int _uncheckedItemsCount = 0;
    int _totalItemsCount = 0;
    /// <summary>
    /// A value row moves one count from its old state to its new one; a null state counts in
    /// neither. A change to the select-all row pushes a true or false value to every visible row,
    /// and each of those setters calls back here. The counts are then set directly to match the
    /// visible total.
    /// </summary>
    internal void SetCheckState(PivotFieldFilter which, bool? oldValue, bool? newValue)
    {
        if (which != _allValues)
        {
            if (oldValue.HasValue)
            {
                if (oldValue.Value)
                {
                    _checkedItemsCount--;
                }
                else
                {
                    _uncheckedItemsCount--;
                }
            }

            if (newValue.HasValue)
            {
                if (newValue.Value)
                {
                    _checkedItemsCount++;
                }
                else
                {
                    _uncheckedItemsCount++;
                }
            }

            UpdateAllValuesItem();
        }
        else
        {
            if (newValue.HasValue)
            {
                foreach (var item in FilteredEntries)
                {
                    var entry = (item as PivotFieldFilter);
                    entry.IsChecked = newValue;
                }

                if (newValue.Value)
                {
                    _checkedItemsCount = _totalItemsCount;
                    _uncheckedItemsCount = 0;
                }
                else
                {
                    _checkedItemsCount = 0;
                    _uncheckedItemsCount = _totalItemsCount;
                }
            }
        }
    }

    /// <summary>
    /// The select-all row at index 0 is always shown and never counted. The other rows are matched
    /// case-insensitively by substring, so "an" shows "Jan" but not "Feb". Every shown row adds one
    /// to the total and to its checked or unchecked count.
    /// </summary>
    private bool ValuesFilter(object item)
    {
        bool show = true;
        var data = (item as PivotFieldFilter);
        if (data != FilteredMultiChoiceEntries[0])
        {
            show = string.IsNullOrEmpty(_filterText) || (data.DisplayText.ToLower().Contains(_filterText.ToLower()));

            if (show)
            {
                _totalItemsCount++;
                if (data.IsChecked.HasValue)
                {
                    if (data.IsChecked.Value)
                    {
                        _checkedItemsCount++;
                    }
                    else
                    {
                        _uncheckedItemsCount++;
                    }
                }
            }
        }
        return show;
    }

    ICommand _applyFilter;
    public ICommand ApplyMultiChoiceFilter
    {
        get
        {
            // Created on first use and then reused.
            return _applyFilter ?? (_applyFilter = new MiraLor.DelegateCommand(arg => DoApplyFilter()));
        }
    }

    ICommand _clearFilter;
    public ICommand ClearPivotFieldFilterCommand
    {
        get
        {
            return _clearFilter ?? (_clearFilter = new MiraLor.DelegateCommand(arg => DoClearFilter()));
        }
    }

    public ICommand SortPivotFieldLabelsAscending
    {
        get
        {
            // Unlike the other commands, these two are built again on each read.
            return new MiraLor.DelegateCommand(arg => DoSortLabelsAscending());
        }
    }

    public ICommand SortPivotFieldLabelsDescending
    {
        get
        {
            return new MiraLor.DelegateCommand(arg => DoSortLabelsDescending());
        }
    }

    /// <summary>
    /// The new filter data keeps the table, filter and field ids of the loaded data, and lists
    /// every value row in its current state, including rows hidden by the search text. It reads
    /// IsChecked.Value, so each value row must hold true or false by this point.
    /// </summary>
    private void DoApplyFilter()
    {
        PivotFieldFilterData data = new PivotFieldFilterData();
        data.TableId = _data.TableId;
        data.FilterId = _data.FilterId;
        data.FieldId = _data.FieldId;

        data.FilterData = new List<FilterItem>();
        foreach (PivotFieldFilter entry in FilteredMultiChoiceEntries)
        {
            if (entry != _allValues)
            {
                PivotFieldFilter f = entry as PivotFieldFilter;
                data.FilterData.Add(new FilterItem { IsChecked = f.IsChecked.Value, Title = f.DisplayText });
            }
        }
        ExcelLib.SetPivotFilterData(data, ViewModelsFactory.DocumentViewModel);
            
        // Tells the selection view model that the filter has changed, after ExcelLib has been
        // updated.
        ViewModelsFactory.SelectionViewModel.filterChanged();
    }


    private void DoClearFilter()
    {
        // Clears the filter of this field in the pivot table through ExcelLib, then tells the
        // selection view model that the filter has changed.
        ExcelLib.ClearPivotFieldFilter(_data.TableId, _data.FieldId, ViewModelsFactory.DocumentViewModel);

        ViewModelsFactory.SelectionViewModel.filterChanged();
    }


    private void DoSortLabelsAscending()
    {
        PivotSortOptions options = new PivotSortOptions();
        options.PivotField = _data.FieldId;
        options.DataField = -1; // labels only
        // Ascending and descending sorting differ only in this sort type.
        options.SortType = PivotSortType.SortAscending;

        ExcelLib.SortSelectedPivotTable(options, ViewModelsFactory.DocumentViewModel);
    }

    private void DoSortLabelsDescending()
    {
        PivotSortOptions options = new PivotSortOptions();
        options.PivotField = _data.FieldId;
        options.DataField = -1; // labels only
        options.SortType = PivotSortType.SortDescending;

        ExcelLib.SortSelectedPivotTable(options, ViewModelsFactory.DocumentViewModel);
    }

    /// <summary>
    /// Every value row in the full list is unchecked, including rows hidden by the search, and only
    /// the target ends up checked. The unchecked count is set to the visible total before the
    /// target is checked, and the target's setter then moves one count to checked.
    /// </summary>
    public void SelectOnly(PivotFieldFilter target)
    {
        if (target == null || target == _allValues)
        {
            return;
        }

        foreach (PivotFieldFilter f in _entries)
        {
            if (f != _allValues)
            {
                f.IsChecked = false;
            }
        }

        _checkedItemsCount = 0;
        _uncheckedItemsCount = _totalItemsCount;

        target.IsChecked = true;
    }

    public void SelectOnly(MultiChoiceData target)
    {
        if (target == null || ReferenceEquals(target, _allValues))
        {
            return;
        }

        foreach (PivotFieldFilter f in _entries)
        {
            if (f != _allValues)
            {
                f.IsChecked = false;
            }
        }

        _checkedItemsCount = 0;
        _uncheckedItemsCount = _totalItemsCount;

        target.IsChecked = true;
    }

    ICommand _selectOnlyCommand;
    public ICommand SelectOnlyCommand
    {
        get
        {
            // Can-execute is true only for a PivotFieldFilter argument whose CanSelectOnly is
            // true. Any other argument, including null, makes it false.
            return _selectOnlyCommand ?? (_selectOnlyCommand = new MiraLor.DelegateCommand(
                        (arg) =>
                        {
                            if (arg is PivotFieldFilter)
                            {
                                SelectOnly(arg as PivotFieldFilter);
                            }
                            else
                            {
                                SelectOnly(arg as MultiChoiceData);
                            }
                        },
                        (arg) =>
                        {
                            return (arg as PivotFieldFilter)?.CanSelectOnly ?? false;
                        }));
        }
    }

    public List<AxisField> AvailableFields
    {
        get
        {
            return _availableFields;
        }

        set
        {
            // HasMultipleFields depends on this list, so both notifications are raised.
            if (value != _availableFields)
            {
                _availableFields = value;
                RaisePropertyChanged("AvailableFields");
                RaisePropertyChanged("HasMultipleFields");
            }
        }
    }
    List<AxisField> _availableFields;

    public AxisField SelectedField
    {
        get
        {
            return _selectedField;
        }
        set
        {
            if (value != _selectedField)
            {
                _selectedField = value;

                // The data is reloaded before SelectedField is announced, so bindings read the new
                // field's state.
                UpdateOnSelectedFieldChange();

                RaisePropertyChanged("SelectedField");
            }
        }
    }
    AxisField _selectedField;

    void UpdateOnSelectedFieldChange()
    {
        // The field index is stored as a string and must parse as an int; the table id stays the
        // same.
        _data = ExcelLib.GetPivotFilterData(_data.TableId, int.Parse(_selectedField.Index));

        List<PivotFieldFilter> entries = new List<PivotFieldFilter>();
        _allValues = new SelectAllPivotFieldFilter(this, true);
        entries.Add(_allValues);

        _checkedItemsCount = 0;
        _uncheckedItemsCount = 0;
        _totalItemsCount = _data.FilterData.Count;

        foreach (FilterItem f in _data.FilterData)
        {
            entries.Add(new PivotFieldFilter(this, f.IsChecked, f.Title) { Position = entries.Count });
            if (f.IsChecked)
            {
                _checkedItemsCount++;
            }
            else
            {
                _uncheckedItemsCount++;
            }
        }

        _hasMultiChoiceFilter = _uncheckedItemsCount > 0;

        FilteredMultiChoiceEntries = entries;
        // As in the constructor, the counts are cleared before Filter is assigned so the refresh
        // counts them again.
        FilteredEntries = CollectionViewSource.GetDefaultView(FilteredMultiChoiceEntries);
        _checkedItemsCount = 0;
        _uncheckedItemsCount = 0;
        _totalItemsCount = 0;
        FilteredEntries.Filter = ValuesFilter;

        // Each of these properties reads _data or _selectedField, so all of them change with the
        // field.
        RaisePropertyChanged("HasValuesFilter");
        RaisePropertyChanged("HasLabelsFilter");
        RaisePropertyChanged("CanClearFilter");
        RaisePropertyChanged("IsSelectedFieldNumeric");
        RaisePropertyChanged("IsSelectedFieldText");
        RaisePropertyChanged("IsSelectedFieldDate");
        RaisePropertyChanged("CanSortSelectedPivotFieldLabels");

        UpdateAllValuesItem();
    }

    public bool HasMultipleFields
    {
        get
        {
            // A null list gives a null comparison, which is read as false.
            return _availableFields?.Count > 1;
        }
    }

    public bool HasValuesFilter
    {
        get
        {
            return _data.HasValueFilter;
        }
    }

    public bool HasLabelsFilter
    {
        get
        {
            return _data.HasLabelFilter;
        }
    }

    public bool CanClearFilter
    {
        get
        {
            return HasValuesFilter || HasLabelsFilter || _hasMultiChoiceFilter;
        }
    }

    public bool IsSelectedFieldNumeric
    {
        get
        {
            return ViewModelsFactory.PivotTableSideBarViewModel.PivotFields.AllFieldsViewModel.GetField(_selectedField.Name).IsNumeric;
        }
    }

    public bool IsSelectedFieldDate
    {
        get
        {
            return ViewModelsFactory.PivotTableSideBarViewModel.PivotFields.AllFieldsViewModel.GetField(_selectedField.Name).IsDate;
        }
    }

    public bool IsSelectedFieldText
    {
        get
        {
            // Text is the fallback: any field that is neither numeric nor a date.
            return !IsSelectedFieldNumeric && !IsSelectedFieldDate;
        }
    }

    public bool CanSortSelectedPivotFieldLabels
    {
        get
        {
            return ExcelLib.CanSortSelectedPivotTableField(int.Parse(_selectedField.Index));
        }
    }


    /// <summary>
    /// Set only when the rows are loaded, from whether any item arrived unchecked; later checkbox
    /// changes do not update it.
    /// </summary>
    bool _hasMultiChoiceFilter;
}
