/*
 * Backs the pivot options pane with the table data and options objects handed over by
 * UpdateFromModel, which must run before any setter because the setters dereference them. A setter
 * ignores a value equal to the current one. Otherwise it checks the value through ExcelLib, writes
 * it into the held object and pushes the whole object back with SetSelectedPivotTableData or
 * ModifySelectedPivotTableOptions. A rejected value leaves the held data unchanged and shows a
 * message. PropertyChanged is still raised so the bound control re-reads the old value.
 */
namespace Spreadsheet.ViewModels.SideBars.PivotTables;

using ExcelLibInterop;

using MiraLor;

using QuareFen.Localization.Resources;

using OfficeSuite.Localization.Resources;

using System.ComponentModel;
using System.Windows.Controls;

public class PivotOptionsViewModel : INotifyPropertyChanged
{
    PivotTableUIData original_table_data;
    PivotTableOptions original_options;

    //--------------------------------------
    // properties
    //--------------------------------------

    public string Name
    {
        get
        {
            return original_table_data?.Name;
        }
        set
        {
            if (value != original_table_data?.Name)
            {
                if (ExcelLib.IsValidPivotTableName(value))
                {
                    // if we set it new we won't receive back the old name
                    this.oldNameBeforeChange = this.original_table_data.Name;
                    original_table_data.Name = value;
                    ApplyUIDataChanges();
                }
                else
                {
                    var key = OfficeStrings.ExistingPivotTableName;
                    // An empty or null name gets the invalid-name message; any other rejected name
                    // is reported as an existing one.
                    if (string.IsNullOrEmpty(value))
                    {
                        key = OfficeStrings.InvalidPivotTableName;
                    }

                    EldaNix.CurrentMSApp.Dispatcher.BeginInvoke(
                        () =>
                        {
                            // wait until the textbox get the new text
                            // before showing this message
                            GaldeTix.Show(key,
                                EldaNix.ApplicationName,
                                GaldeTixButton.OK,
                                GaldeTixImage.Hand);
                        }
                        );
                }
                // Raised on both accept and reject; after a rejection the binding reads back the
                // unchanged name, which reverts the text box.
                RaisePropertyChanged("Name");
            }
        }
    }

    private void ApplyUIDataChanges()
    {
        // Sends the whole table data object, so the selected pivot table receives Name and
        // SourceDataRange together.
        ExcelLib.SetSelectedPivotTableData(original_table_data);
    }

    private void ApplyPivotOptionsChanges()
    {
        ExcelLib.ModifySelectedPivotTableOptions(original_options);
    }

    public string SourceDataRange
    {
        get
        {
            return original_table_data?.SourceDataRange;
        }
        set
        {
            if (value != original_table_data?.SourceDataRange)
            {
                // Two checks in order: first that the range can host a pivot, then that it is a
                // valid pivot data range. The first failure shows its message and stops without
                // changing the held data.
                if (!ExcelLib.CanInsertPivotOnRange(value))
                {
                    GaldeTix.Show(
                        OfficeStrings.Err_PivotDataRangeMissingLabels,
                        InternationalStrings.SheetsApplicationName);
                    // Makes the bound field read back the previous range instead of the rejected
                    // text.
                    RaisePropertyChanged("SourceDataRange");
                    return;
                }

                if (!ExcelLib.IsValidPivotDataRange(value))
                {
                    GaldeTix.Show(
                        OfficeStrings.Err_PivotDataRangeIsNotvalid,
                        InternationalStrings.SheetsApplicationName);
                    RaisePropertyChanged("SourceDataRange");
                    return;
                }

                original_table_data.SourceDataRange = value;
                ApplyUIDataChanges();
                RaisePropertyChanged("SourceDataRange");
            }
        }
    }

    public bool ShowExpandCollapseButtons
    {
        get
        {
            // Reports false until UpdateFromModel supplies options; the setter has no such guard.
            if(original_options == null)
            {
                return false;
            }
            return original_options.ShowExpandCollapseButtons;
        }
        set
        {
            if (value != original_options.ShowExpandCollapseButtons)
            {
                original_options.ShowExpandCollapseButtons = value;
                ApplyPivotOptionsChanges();
                RaisePropertyChanged("ShowExpandCollapseButtons");
            }
        }
    }

    //--------------------------------------
    // events
    //--------------------------------------

    public event PropertyChangedEventHandler PropertyChanged;

    protected void RaisePropertyChanged(string name)
    {
        this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
    }

    //--------------------------------------
    // methods
    //--------------------------------------

    internal void UpdateFromModel(PivotTableUIData pivotTableUIData, PivotTableOptions pivotTableOptions)
    {
        // The setters modify these objects in place and then send them back through ExcelLib.
        this.original_table_data = pivotTableUIData;
        this.original_options = pivotTableOptions;
        // Nothing is validated or pushed back here; these notifications make bindings re-read all
        // three values from the new objects.
        RaisePropertyChanged("Name");
        RaisePropertyChanged("SourceDataRange");
        RaisePropertyChanged("ShowExpandCollapseButtons");
    }

    /// <summary>
    /// Set to the previous name just before an accepted rename is written.
    /// </summary>
    private string oldNameBeforeChange;
}
