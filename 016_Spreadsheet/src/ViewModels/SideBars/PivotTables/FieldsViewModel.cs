/*
 * Drives the pivot-table side bar. It keeps one list of every source field and four axis lists
 * (filters, rows, columns and values), held in a fixed four-slot list. UpdateFromModel loads a
 * PivotBuildUIData into these lists. Toggle and reset commands edit the axis lists and then call
 * ApplyChanges, which adds or removes the synthetic values field. ApplyChanges then queues a UI
 * sync on the dispatcher and, unless updates are deferred, also queues DoUpdatePivotTable.
 * DoUpdatePivotTable writes the axes back into the stored build data and passes it to ExcelLib
 * with a ModifyPivotTableCallback, which reloads from ExcelLib if the operation fails.
 */
namespace Spreadsheet.ViewModels.SideBars.PivotTables;

using ExcelLibInterop;

using MiraLor;

using OfficeSuite.Localization.Resources;

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;

public class FieldsViewModel : INotifyPropertyChanged
{
    /// <summary>
    /// The build data last passed to UpdateFromModel. DoUpdatePivotTable edits it in place and
    /// sends it back, so it must be non-null before an update runs.
    /// </summary>
    PivotBuildUIData original_build_data;
    private AllFieldsViewModel pivotFields;
    /// <summary>
    /// Slot 0 holds filters, 1 rows, 2 columns and 3 values. The four axis properties read and
    /// write these slots by index.
    /// </summary>
    private List<AxisFieldsViewModel> axisViewModels;
    private bool deferUpdates;
    private DelegateCommand commandUpdatePivotTable;
    private DelegateCommand commandResetPivotTable;
    private ICommand toggleField;

    //--------------------------------------
    // constructors
    //--------------------------------------

    public FieldsViewModel()
    {
        // Four null slots are added first so the axis property setters can assign by index;
        // EnsureViewModels then fills them.
        axisViewModels = new List<AxisFieldsViewModel>();
        axisViewModels.Add(null);
        axisViewModels.Add(null);
        axisViewModels.Add(null);
        axisViewModels.Add(null);

        // toggleField is not exposed as a property; UpdateFromModel hands it to AllFieldsViewModel
        // so each field entry can invoke it.
        toggleField = new DelegateCommand((arg) => DoToggleField(arg));
        commandUpdatePivotTable = new DelegateCommand((arg) => DoUpdatePivotTable(arg));
        commandResetPivotTable = new DelegateCommand((arg) => DoResetPivotTable(arg));

        this.EnsureViewModels();
    }

    /// <summary>
    /// Creates only the view models that are currently null, so existing instances and their
    /// bindings survive. Only the values axis is built with the true flag.
    /// </summary>
    private void EnsureViewModels()
    {
        if (AllFieldsViewModel == null)
        {
            AllFieldsViewModel = new AllFieldsViewModel(this);
        }

        if (FiltersViewModel == null)
        {
            FiltersViewModel = new AxisFieldsViewModel(this, false)
            {
                Caption = OfficeStrings.lblPivotTableFiltersLabel,
                Icon = SheetsResources.XamlImages["pivotTableFilters"] as DrawingImage,
                AutomationId = "PivotSideBarFiltersList"
            };
        }

        if (RowsViewModel == null)
        {
            RowsViewModel = new AxisFieldsViewModel(this, false)
            {
                Caption = OfficeStrings.lblPivotTableRowsLabel,
                Icon = SheetsResources.XamlImages["pivotTableRows"] as DrawingImage,
                AutomationId = "PivotSideBarRowsList"
            };
        }

        if (ColumnsViewModel == null)
        {
            ColumnsViewModel = new AxisFieldsViewModel(this, false)
            {
                Caption = OfficeStrings.lblPivotTableColumnsLabel,
                Icon = SheetsResources.XamlImages["pivotTableColumns"] as DrawingImage,
                AutomationId = "PivotSideBarColsList"
            };
        }

        if (ValuesViewModel == null)
        {
            ValuesViewModel = new AxisFieldsViewModel(this, true)
            {
                Caption = OfficeStrings.lblPivotTableValuesLabel,
                Icon = SheetsResources.XamlImages["pivotTableValues"] as DrawingImage,
                AutomationId = "PivotSideBarValuesList"
            };
        }
    }

    /// <summary>
    /// Removes the field from every axis except the sender and the values axis, so a field can sit
    /// on the values axis and on one other axis at the same time. Null slots are skipped.
    /// </summary>
    internal void RemoveFieldFromAxes(string index, AxisFieldsViewModel sender, bool is_new_field)
    {
        foreach (AxisFieldsViewModel m in axisViewModels)
        {
            if (m != sender && m != ValuesViewModel)
            {
                m?.RemoveField(index, is_new_field);
            }
        }
    }

    /// <summary>
    /// Slot of the axis that last held the values field. It starts at 2 (columns), so a first
    /// values field appears on columns; UpdateFromModel(null) resets it to 2.
    /// </summary>
    private int lastModelWithValuesFields = 2;
    /// <summary>
    /// If some axis already holds the values field, this only records that axis's slot. Otherwise
    /// it adds a placeholder PivotField with index uint.MaxValue - 1 to the remembered axis.
    /// </summary>
    internal void AddValuesField()
    {
        for (int i = 0; i < axisViewModels.Count; ++i)
        {
            if (axisViewModels[i].HasValuesFields())
            {
                lastModelWithValuesFields = i;
                return;
            }
        }

        if (!axisViewModels[lastModelWithValuesFields].HasValuesFields())
        {
            PivotField field = new PivotField();
            field.Index = uint.MaxValue - 1;
            axisViewModels[lastModelWithValuesFields].AddField(field);
        }
    }

    /// <summary>
    /// Stops at the first axis that reports a removal and remembers its slot. For example, removing
    /// the field from rows sets the slot to 1, so a later AddValuesField puts it back on rows.
    /// </summary>
    internal void RemoveValuesField()
    {
        for (int i = 0; i < axisViewModels.Count; ++i)
        {
            if (axisViewModels[i].RemoveValuesField())
            {
                lastModelWithValuesFields = i;
                return;
            }
        }
    }

    //--------------------------------------
    // properties
    //--------------------------------------

    public bool DeferUpdates
    {
        get { return deferUpdates; }
        // Acts only on a real change. Switching deferral off reloads every list from ExcelLib's
        // currently selected pivot data.
        set
        {
            if (value != deferUpdates)
            {
                deferUpdates = value;
                RaisePropertyChanged("DeferUpdates");

                if (!deferUpdates)
                {
                    UpdateFromModel(ExcelLib.GetSelectedPivotBuildData());
                }
            }
        }
    }

    public ICommand UpdatePivotTableCommand { get { return commandUpdatePivotTable; } }
    public ICommand ResetPivotTableCommand { get { return commandResetPivotTable; } }

    public AllFieldsViewModel AllFieldsViewModel
    {
        get
        {
            return pivotFields;
        }
        private set
        {
            if (value != pivotFields)
            {
                pivotFields = value;
                RaisePropertyChanged("AllFieldsViewModel");
            }
        }
    }

    /// <summary>
    /// Each axis setter raises PropertyChanged only when the instance changes, for example when
    /// UpdateFromModel(null) recreates the view models, so bindings switch to the new instance.
    /// </summary>
    public AxisFieldsViewModel FiltersViewModel
    {
        get
        {
            return axisViewModels[0];
        }
        private set
        {
            if (value != axisViewModels[0])
            {
                axisViewModels[0] = value;
                RaisePropertyChanged("FiltersViewModel");
            }
        }
    }

    public AxisFieldsViewModel RowsViewModel
    {
        get
        {
            return axisViewModels[1];
        }
        private set
        {
            if (value != axisViewModels[1])
            {
                axisViewModels[1] = value;
                RaisePropertyChanged("RowsViewModel");
            }
        }
    }

    public AxisFieldsViewModel ColumnsViewModel
    {
        get
        {
            return axisViewModels[2];
        }
        private set
        {
            if (value != axisViewModels[2])
            {
                axisViewModels[2] = value;
                RaisePropertyChanged("ColumnsViewModel");
            }
        }
    }

    public AxisFieldsViewModel ValuesViewModel
    {
        get
        {
            return axisViewModels[3];
        }
        private set
        {
            if (value != axisViewModels[3])
            {
                axisViewModels[3] = value;
                RaisePropertyChanged("ValuesViewModel");
            }
        }
    }

    /// <summary>
    /// Returns true if the index is on filters, rows or columns. The values axis is ignored and
    /// null slots are skipped.
    /// </summary>
    public bool InAxesExceptValues(string index)
    {
        foreach (var v in axisViewModels)
        {
            if (v != ValuesViewModel)
            {
                if (v?.ActualFields.FirstOrDefault(v => v.Index == index) != null)
                {
                    return true;
                }
            }
        }
        return false;
    }

    /// <summary>
    /// With more than one data field the values field is ensured; with zero or one it is removed.
    /// For example, two fields on values place it, and dropping back to one removes it. The UI sync
    /// is queued with BeginInvoke, so it runs after the current handler returns.
    /// </summary>
    public void ApplyChanges()
    {
        if (ValuesViewModel.ActualFields.Count > 1)
        {
            AddValuesField();
        }
        else
        {
            RemoveValuesField();
        }

		if (DeferUpdates)
        {
            Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(() =>
            {
                FiltersViewModel.SyncUIList();
                RowsViewModel.SyncUIList();
                ColumnsViewModel.SyncUIList();
                ValuesViewModel.SyncUIList();
            }));
        }
        else
        {
            // In immediate mode the values list uses SyncUIListUnlessAdded, and the update command
            // then pushes the layout to ExcelLib.
            Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(() =>
            {
                FiltersViewModel.SyncUIList();
                RowsViewModel.SyncUIList();
                ColumnsViewModel.SyncUIList();
                ValuesViewModel.SyncUIListUnlessAdded();
                UpdatePivotTableCommand.Execute(null);
            }));
        }
    }

    //--------------------------------------
    // events
    //--------------------------------------

    public event PropertyChangedEventHandler PropertyChanged;

    protected void RaisePropertyChanged(string name)
    {
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
    }

    //--------------------------------------
    // methods
    //--------------------------------------

    internal void UpdateFromModel()
    {
        // Reloads the lists from the stored build data.
        UpdateFromModel(this.original_build_data);
    }

    /// <summary>
    /// For null data, every view model is set to null first so EnsureViewModels builds fresh ones.
    /// For real data, the all-fields list is loaded first because each axis is built from its
    /// PivotFields.
    /// </summary>
    internal void UpdateFromModel(PivotBuildUIData data)
    {
        if (data == null)
        {
            AllFieldsViewModel = null;
            FiltersViewModel = null;
            RowsViewModel = null;
            ColumnsViewModel = null;
            ValuesViewModel = null;
            lastModelWithValuesFields = 2;
            this.EnsureViewModels();
            this.original_build_data = data;
            return;
        }

        this.EnsureViewModels();

        original_build_data = data;
        AllFieldsViewModel.UpdateFromModel(data, toggleField);
        FiltersViewModel.UpdateFromModel(AllFieldsViewModel.PivotFields, data.PageFields);
        RowsViewModel.UpdateFromModel(AllFieldsViewModel.PivotFields, data.RowFields);
        ColumnsViewModel.UpdateFromModel(AllFieldsViewModel.PivotFields, data.ColFields);
        ValuesViewModel.UpdateFromModel(AllFieldsViewModel.PivotFields, data.DataFields);
    }

    //--------------------------------------
    // command handlers
    //--------------------------------------

    private void UpdatePivotTable()
    {
        if (!DeferUpdates)
        {
            DoUpdatePivotTable(null);
        }
    }

    /// <summary>
    /// Unchecks every field and empties all four axes. ApplyChanges then sees zero data fields,
    /// removes the values field and, unless deferred, sends the empty layout.
    /// </summary>
    private void DoResetPivotTable(object arg)
    {
        foreach (PivotField field in AllFieldsViewModel.PivotFields)
        {
            field.IsChecked = false;
        }

        RowsViewModel.ActualFields.Clear();
        ColumnsViewModel.ActualFields.Clear();
        FiltersViewModel.ActualFields.Clear();
        ValuesViewModel.ActualFields.Clear();

        ApplyChanges();
    }

    /// <summary>
    /// With fewer than two data fields, the values placeholder is left out of the row, column and
    /// page lists. Otherwise its position is read from rows first and then from columns, so pos
    /// stays -1 when neither axis holds it.
    /// </summary>
    internal void DoUpdatePivotTable(object arg)
    {
        bool clear_values_field = ValuesViewModel.ActualFields.Count < 2;
        original_build_data.RowFields = convert(RowsViewModel.ActualFields, clear_values_field);
        original_build_data.ColFields = convert(ColumnsViewModel.ActualFields, clear_values_field);
        original_build_data.PageFields = convert(FiltersViewModel.ActualFields, clear_values_field);
        original_build_data.DataFields = convertDataFields(ValuesViewModel.ActualFields);
        if (!clear_values_field)
        {
            int pos = RowsViewModel.ValuesFieldsPos();
            if (pos != -1)
            {
                original_build_data.ValueFieldsOptions.IsOnRows = true;
            }
            else
            {
                original_build_data.ValueFieldsOptions.IsOnRows = false;
                pos = ColumnsViewModel.ValuesFieldsPos();
            }
            original_build_data.ValueFieldsOptions.Position = pos;
        }

        // when set them the model will automatically update the pivot table view
        ExcelLib.SetSelectedPivotBuildData(original_build_data, new ModifyPivotTableCallback(ViewModelsFactory.DocumentViewModel, this));
    }

    /// <summary>
    /// Null-safe, so it can run before the view models exist.
    /// </summary>
    internal void ClearValues()
    {
        ValuesViewModel?.ActualFields.Clear();
    }

    /// <summary>
    /// Parses each string index with uint.Parse, which throws on non-numeric text. A missing
    /// subtotal kind defaults to xlSum.
    /// </summary>
    private List<PivotDataFieldUIData> convertDataFields(List<AxisField> fields)
    {
        List<PivotDataFieldUIData> result = new List<PivotDataFieldUIData>();
        foreach (var f in fields)
        {
            result.Add(new PivotDataFieldUIData() { 
                Index = uint.Parse(f.Index), 
                SubtotalKind = f.SubtotalKind ?? SubtotalType.xlSum,
                NumberFormat = f.NumberFormat,
                CustomName = f.CustomName
            });
        }

        return result;
    }

    /// <summary>
    /// Keeps one selected field across all axes. Every slot must be filled, because entries are not
    /// null-checked.
    /// </summary>
    internal void ClearOtherSelectedFields(AxisFieldsViewModel axisFieldsViewModel)
    {
        foreach (var a in axisViewModels)
        {
            if (a != axisFieldsViewModel)
            {
                a.SelectedField = null;
            }
        }
    }

    /// <summary>
    /// Turns axis entries into uint indices, skipping the values placeholder when
    /// clear_values_field is true.
    /// </summary>
    private List<uint> convert(List<AxisField> fields, bool clear_values_field)
    {
        List<uint> result = new List<uint>();
        foreach (var item in fields)
        {
            // issue in model, it won't rebuild the field indexers;
            if (clear_values_field && item.IsValuesField)
            {
                continue;
            }

            result.Add(uint.Parse(item.Index));
        }
        return result;
    }


    /// <summary>
    /// The argument is the field's index string; null or empty arguments and unknown fields are
    /// ignored. A checked field is removed from every axis and unchecked. An unchecked field is
    /// added to values if numeric, otherwise to rows.
    /// </summary>
    private void DoToggleField(object arg)
    {
        string v = arg as string;
        if (!string.IsNullOrEmpty(v))
        {
            PivotField field = AllFieldsViewModel.GetField(v);
            if (field != null)
            {
                if (field.IsChecked)
                {
                    RemoveFromAxes(field);
                    field.IsChecked = false;
                }
                else
                {
                    if (field.IsNumeric)
                    {
                        ValuesViewModel.AddField(field);
                    }
                    else
                    {
                        RowsViewModel.AddField(field);
                    }
                    field.IsChecked = true;
                    ApplyChanges();
                }
            }
        }
    }

    /// <summary>
    /// Unlike RemoveFieldFromAxes, this also removes the field from the values axis, then applies
    /// the changes.
    /// </summary>
    private void RemoveFromAxes(PivotField field)
    {
        foreach (var v in axisViewModels)
        {
            v?.RemoveAll(field);
        }
        ApplyChanges();
    }

}
