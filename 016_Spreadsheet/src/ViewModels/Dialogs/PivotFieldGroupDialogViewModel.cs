/*
 * A view model for a dialog that groups a pivot field by date parts, editing a
 * PivotDateGroupOptions object in place. The constructor turns the option's GroupingParts into
 * indices into a fixed seven-entry list of localized part names. Setting SelectedItems turns those
 * indices back into parts and rewrites GroupingParts. Other properties pass straight through to
 * the same object, and Result hands that object back with the edits applied.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using ExcelLibInterop;

namespace Spreadsheet.ViewModels.Dialogs;

internal class PivotFieldGroupDialogViewModel : INotifyPropertyChanged
{
    /// <summary>
    /// Set when GroupingParts held a part that is not in _enumMap; SelectedItems then appends Range
    /// every time it rewrites the parts, so that part is not lost.
    /// </summary>
    bool _hasRangeItem = false;
    /// <summary>
    /// List index is the selection index, and it must line up with the order of GroupByList; for
    /// example, index 4 is Months and index 6 is Years.
    /// </summary>
    List<PivotGroupByPart> _enumMap = new List<PivotGroupByPart>
    {
        // seconds, minute, hour, days, months, quarters, years  -- this order is from the dialog
        PivotGroupByPart.Seconds,
        PivotGroupByPart.Minutes,
        PivotGroupByPart.Hours,
        PivotGroupByPart.Days,
        PivotGroupByPart.Months,
        PivotGroupByPart.Quarters,
        PivotGroupByPart.Years
    };

    public PivotFieldGroupDialogViewModel(PivotDateGroupOptions data)
    {
        _data = data;

        GroupByList = new List<string> { OfficeSuite.Localization.Resources.OfficeStrings.PivotFieldGroupDialogSeconds,
            OfficeSuite.Localization.Resources.OfficeStrings.PivotFieldGroupDialogMinutes,
            OfficeSuite.Localization.Resources.OfficeStrings.PivotFieldGroupDialogHours,
            OfficeSuite.Localization.Resources.OfficeStrings.PivotFieldGroupDialogDays,
            OfficeSuite.Localization.Resources.OfficeStrings.PivotFieldGroupDialogMonths,
            OfficeSuite.Localization.Resources.OfficeStrings.PivotFieldGroupDialogQuarters,
            OfficeSuite.Localization.Resources.OfficeStrings.PivotFieldGroupDialogYears
        };

        _selectedItems = new List<int>();
        // Example: parts {Months, Years, Range} give selected indices {4, 6}, and the unmapped
        // Range sets _hasRangeItem.
        foreach (PivotGroupByPart pt in _data.GroupingParts)
        {
            int index = _enumMap.IndexOf(pt);
            if (index >= 0)
            {
                _selectedItems.Add(index);
            }
            else
            {
                _hasRangeItem = true;
            }
        }
    }

    PivotDateGroupOptions _data;

    List<string> _fields;
    public List<string> GroupByList
    {
        get
        {
            return _fields;
        }
        set
        {
            if (value != _fields)
            {
                _fields = value;
                NotifyPropertyChanged("GroupByList");
            }
        }
    }

    List<int> _selectedItems;
    public List<int> SelectedItems
    {
        get
        {
            return _selectedItems;
        }
        set
        {
            // Only a new list reference gets through this check, so changing the current list in
            // place does not update GroupingParts.
            if (value != _selectedItems)
            {
                _selectedItems = value;

                // update the data config
                _data.GroupingParts.Clear();
                if (_selectedItems != null)
                {
                    foreach (var part in _selectedItems)
                    {
                        _data.GroupingParts.Add(_enumMap[part]);
                    }
                }

                // restore range if there was any
                if (_hasRangeItem)
                {
                    _data.GroupingParts.Add(PivotGroupByPart.Range);
                }

                NotifyPropertyChanged("SelectedItems");
            }
        }
    }

    public string StartDate
    {
        get
        {
            return _data.StartDate;
        }
        set
        {
            if (value != _data.StartDate)
            {
                _data.StartDate = value;
                NotifyPropertyChanged("StartDate");
            }
        }
    }

    public string EndDate
    {
        get
        {
            return _data.EndDate;
        }
        set
        {
            if (value != _data.EndDate)
            {
                _data.EndDate = value;
                NotifyPropertyChanged("EndDate");
            }
        }
    }

    public bool IsAutoStartDate
    {
        get
        {
            return _data.IsAutoStartDate;
        }
        set
        {
            if (value != _data.IsAutoStartDate)
            {
                _data.IsAutoStartDate = value;
                NotifyPropertyChanged("IsAutoStartDate");
            }
        }
    }

    public bool IsAutoEndDate
    {
        get
        {
            return _data.IsAutoEndDate;
        }
        set
        {
            if (value != _data.IsAutoEndDate)
            {
                _data.IsAutoEndDate = value;
                NotifyPropertyChanged("IsAutoEndDate");
            }
        }
    }

    public double GroupInterval
    {
        get
        {
            return _data.GroupInterval;
        }
        set
        {
            if (value != _data.GroupInterval)
            {
                _data.GroupInterval = value;
                NotifyPropertyChanged("GroupInterval");
            }
        }
    }

    /// <summary>
    /// This is the same object given to the constructor, not a copy, so edits show up in the
    /// caller's object as soon as they are made.
    /// </summary>
    public PivotDateGroupOptions Result
    {
        get
        {
            return _data;
        }
    }

    public event PropertyChangedEventHandler PropertyChanged;

    private void NotifyPropertyChanged(String propertyName)
    {
        if (PropertyChanged != null)
        {
            PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
