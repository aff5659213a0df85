/*
 * Holds the checkbox list for a pivot page filter dialog. It loads the cell's filter items, shows
 * them behind a "select all" entry, and writes the choices back on Apply. Every entry reports its
 * check changes to PivotPageFilterViewModel.SetCheckState. That method keeps running counts of
 * checked, unchecked and visible entries. UpdateAllValuesItem uses these counts to set the
 * select-all entry to checked, unchecked or mixed, and to turn the OK button on or off. The counts
 * start from zero each time the text filter runs ValuesFilter over the collection view, which
 * happens again on each FilterText change.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using System.Windows.Input;
using System.Windows.Data;
using ExcelLibInterop;

namespace Spreadsheet.ViewModels.Dialogs;

public class PivotPageFilter : INotifyPropertyChanged
{
    /// <summary>
    /// The reference is weak, so an entry does not keep its view model alive. If the view model has
    /// been collected, a check change only raises IsChecked.
    /// </summary>
    protected WeakReference<PivotPageFilterViewModel> _vm;
    protected bool? _isChecked;

    internal PivotPageFilter(PivotPageFilterViewModel vm, bool? isChecked, string stringid)
    {
        _vm = new WeakReference<PivotPageFilterViewModel>(vm);
        _isChecked = isChecked;
        DisplayText = stringid;
    }

    public virtual bool CanSelectOnly
    {
        get
        {
            return true;
        }
    }

    private string _displayText;
    public string DisplayText
    {
        get { return _displayText; }
        set
        {
            if (value != _displayText)
            {
                _displayText = value;
                RaisePropertyChanged("DisplayText");
            }
        }
    }

    public virtual string AutomationId
    {
        get
        {
            // Position 0 is the select-all entry, and the first value entry gets 1, so only value
            // entries get an id.
            if (Position > 0)
            {
                return "FilterValueCheckBox" + Position.ToString();
            }
            return null;
        }
    }

    internal int Position { get; set; }

    public virtual bool? IsChecked
    {
        get
        {
            return _isChecked;
        }
        set
        {
            if (value != _isChecked)
            {
                var oldValue = _isChecked;
                _isChecked = value;

                PivotPageFilterViewModel vm;
                if (_vm.TryGetTarget(out vm) && (vm != null))
                {
                    // The view model is told the old and new states so it can move one count from
                    // one bucket to the other. It then refreshes the select-all entry.
                    vm.SetCheckState(this, oldValue, value);
                }
                RaisePropertyChanged("IsChecked");
            }
        }
    }

    public List<MultiChoiceData> Children
    {
        get
        {
            return null;
        }
    }

    public bool HasChild
    {
        get
        {
            return false;
        }
    }

    public event PropertyChangedEventHandler PropertyChanged;

    protected void RaisePropertyChanged(string v)
    {
        if (PropertyChanged != null)
        {
            PropertyChanged(this, new PropertyChangedEventArgs(v));
        }
    }
}

internal class SelectAllPivotPageFilter : PivotPageFilter
{
    public override string AutomationId
    {
        get
        {
            return "SelectAllCheckBox";
        }
    }

    internal SelectAllPivotPageFilter(PivotPageFilterViewModel vm, bool? isChecked) :
        base(vm, isChecked, OfficeSuite.Localization.Resources.OfficeStrings.SelectAllValue)
    {
    }

    public override bool CanSelectOnly
    {
        get
        {
            return false;
        }
    }

    /// <summary>
    /// Lets the view model set the tri-state value. It still calls back SetCheckState, so a true or
    /// false value also checks or unchecks every visible entry.
    /// </summary>
    internal void SetChecked(bool? value)
    {
        if (value != _isChecked)
        {
            bool? oldValue = _isChecked;
            _isChecked = value;
            RaisePropertyChanged("IsChecked");
            PivotPageFilterViewModel vm;
            if (_vm.TryGetTarget(out vm) && (vm != null))
            {
                vm.SetCheckState(this, oldValue, value);
            }
        }
    }
}

public class PivotPageFilterViewModel : INotifyPropertyChanged
{
    public event PropertyChangedEventHandler PropertyChanged;

    CellAddress _cell;
    PivotPageFilterData _data;

    bool _isFilterOkEnabled;

    SelectAllPivotPageFilter _allValues;

    public PivotPageFilterViewModel(CellAddress cell)
    {
        _cell = cell;
        // The select-all entry goes first, at index 0. ValuesFilter relies on that, since it
        // always shows index 0 and never counts it.
        _data = ExcelLib.PivotPageFilterItems(cell);

        List<PivotPageFilter> entries = new List<PivotPageFilter>();
        _allValues = new SelectAllPivotPageFilter(this, true);
        entries.Add(_allValues);

        foreach (FilterItem f in _data.FilterData)
        {
            entries.Add(new PivotPageFilter(this, f.IsChecked, f.Title) { Position = entries.Count });
        }

        FilteredMultiChoiceEntries = entries;
        FilteredEntries = CollectionViewSource.GetDefaultView(FilteredMultiChoiceEntries);
        // Assigning Filter refreshes the view. That runs ValuesFilter over every entry and fills
        // the counts before UpdateAllValuesItem reads them.
        FilteredEntries.Filter = ValuesFilter;

        UpdateAllValuesItem();
    }

    List<PivotPageFilter> _entries;
    public List<PivotPageFilter> FilteredMultiChoiceEntries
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

                // The counts are cleared because Refresh runs ValuesFilter again, and it counts
                // only the entries that match the new text.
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

    private void UpdateAllValuesItem()
    {
        if (string.IsNullOrEmpty(_filterText))
        {
            _allValues.DisplayText = OfficeSuite.Localization.Resources.OfficeStrings.SelectAllValue;
        }
        else
        {
            _allValues.DisplayText = OfficeSuite.Localization.Resources.OfficeStrings.SelectAllSelectedValues;
        }

        // This check comes first, so when nothing is visible (0 == 0) OK is disabled and
        // select-all is unchecked. Example: 3 visible entries, 2 checked and 1 unchecked, match
        // neither case and give a mixed (null) state with OK enabled.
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
    internal void SetCheckState(PivotPageFilter which, bool? oldValue, bool? newValue)
    {
        // Value entries move one count. For example, going from unchecked to checked takes one
        // from unchecked and adds one to checked; a null state touches neither.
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
            // A mixed (null) state from UpdateAllValuesItem changes nothing. True or false is
            // pushed to every visible entry, each of which calls back here. The counts are then
            // set to match the new state directly.
            if (newValue.HasValue)
            {
                foreach (var item in FilteredEntries)
                {
                    var entry = (item as PivotPageFilter);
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

    private bool ValuesFilter(object item)
    {
        bool show = true;
        var data = (item as PivotPageFilter);
        if (data != FilteredMultiChoiceEntries[0])
        {
            // The match ignores case and looks for the text anywhere in the name. An empty or null
            // filter shows every entry.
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
            return _applyFilter ?? (_applyFilter = new MiraLor.DelegateCommand(arg => DoApplyFilter()));
        }
    }

    private void DoApplyFilter()
    {
        // A new data object is built with the same table and filter ids. It lists every value
        // entry, visible or not, but leaves out select-all.
        PivotPageFilterData data = new PivotPageFilterData();
        data.TableId = _data.TableId;
        data.FilterId = _data.FilterId;

        data.FilterData = new List<FilterItem>();
        foreach (PivotPageFilter entry in FilteredMultiChoiceEntries)
        {
            if (entry != _allValues)
            {
                PivotPageFilter f = entry as PivotPageFilter;
                data.FilterData.Add(new FilterItem { IsChecked = f.IsChecked.Value, Title = f.DisplayText });
            }
        }
        ExcelLib.SetPivotPageFilter(data, ViewModelsFactory.DocumentViewModel);
            
        // The selection view model is notified once the filter has been applied to the document.
        ViewModelsFactory.SelectionViewModel.filterChanged();
    }

    public void SelectOnly(PivotPageFilter target)
    {
        if (target == null || target == _allValues)
        {
            return;
        }

        // Every value entry is cleared, including hidden ones. Each change goes through
        // SetCheckState, and then the counts are reset to none checked before the target is
        // checked, which adds one to the checked count.
        foreach (PivotPageFilter f in _entries)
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

        foreach (PivotPageFilter f in _entries)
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
            // The command can run only for a PivotPageFilter whose CanSelectOnly is true, which
            // rules out select-all. Any other argument is routed to the MultiChoiceData overload.
            return _selectOnlyCommand ?? (_selectOnlyCommand = new MiraLor.DelegateCommand(
                        (arg) =>
                        {
                            if (arg is PivotPageFilter)
                            {
                                SelectOnly(arg as PivotPageFilter);
                            }
                            else
                            {
                                SelectOnly(arg as MultiChoiceData);
                            }
                        },
                        (arg) =>
                        {
                            return (arg as PivotPageFilter)?.CanSelectOnly ?? false;
                        }));
        }
    }
}
