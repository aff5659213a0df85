/*
 * Exposes one chart axis, chosen by the index given at construction, as bindable properties and
 * commands for a chart formatting panel, while the base class below supplies editor access and the
 * change transaction they all share. Every getter reads live state through chartEditor(), which
 * yields null unless a chart is selected, so reads fall back to defaults such as false or an
 * outward tick mark. Every setter and command first checks that the value really differs, then
 * runs its edit inside changeChart, which wraps it in a begin/commit transaction on the editor.
 * PropertyChanged is raised only after that, so the view re-reads the state the editor now holds.
 */
using DocumentLibrary;
using MiraLor;
using OfficeSuite;
using OfficeSuite.Localization.Resources;
using Spreadsheet.EventSources;
using System;
using System.ComponentModel;
using System.Windows.Input;

namespace Spreadsheet.ViewModels.Chart;

public class ChartAxisViewModel : ChartBaseViewModel
{
    /// <summary>
    /// Index of the axis in the chart editor; it is passed to every editor call and never changes
    /// after construction.
    /// </summary>
    uint _axisIndex;

    public ChartAxisViewModel(IChartEditor chartEditor, uint axisId, bool isExpanded = false)
        :base(chartEditor, isExpanded)
    {
        _axisIndex = axisId;
    }

    #region Properties

    public string AxisTitle
    {
        get
        {
            return GetAxisTitle();
        }
    }

    private string GetAxisTitle()
    {
        // Only an axis positioned at the bottom counts as horizontal; any other position, or no
        // selected chart (null compared with BOTTOM is false), yields the vertical label.
        var isXAxis = chartEditor()?.getAxisInfo(_axisIndex)._pos == EditorAxisInfo.Pos.BOTTOM;

        return isXAxis ? OfficeStrings.ChartAxesPrimaryHorizontalLabel : OfficeStrings.ChartAxesPrimaryVerticalLabel;
    }

    internal EditorAxisInfo GetAxisInfo()
    {
        // Unlike the other accessors this does not guard against a null editor, so it needs a
        // chart to be selected when it is called.
        return chartEditor().getAxisInfo(_axisIndex);
    }

    public bool IsDeleted
    {
        // For a pie chart the axis always reads as deleted, so a request to delete it sees no
        // change and skips the edit; other types ask the editor, and read false when no chart is
        // selected.
        get => CurrentChartType == InsertType.PIE ?  // hack for pie chart 
            true :
            chartEditor()?.axisDeleted(_axisIndex) ?? false;
        set
        {
            if (value != IsDeleted)
            {
                // we need this check here to avoid asserts from immediately deleting the axis after we select the pie chart.
                changeChart(() => { chartEditor()?.setAxisDeleted(_axisIndex, value); });
                // Raised after the transaction whether or not the commit succeeded, so listeners
                // re-read whatever state the editor now reports.
                RaisePropertyChanged(nameof(IsDeleted));
            }
        }
    }

    public bool SupportGridlines
    {
        // Read-only and not notified; false when no chart is selected.
        get => chartEditor()?.supportsGridlines(_axisIndex) ?? false;
    }

    public bool ShowAxisLine
    {
        get => chartEditor()?.hasAxisLine(_axisIndex) ?? false;
        set
        {
            if (value != ShowAxisLine)
            {
                changeChart(() =>
                {
                    chartEditor()?.setAxisLine(_axisIndex, value);
                });

                RaisePropertyChanged(nameof(ShowAxisLine));
            }
        }
    }

    // the values returned here are relative to the TickMarkCombo.xaml values

    public int MajorTickMarks
    {
        // With no selected chart the value falls back to _out, which TickMarkToInt maps to 0.
        get => TickMarkToInt(chartEditor()?.getAxisMajorTickMark(_axisIndex) ?? TickMark._out);
        set
        {
            if (value != MajorTickMarks)
            {
                changeChart(() =>
                {
                    // The combo's number is turned back into a TickMark; numbers outside 0 to 3
                    // become _out.
                    chartEditor()?.setAxisMajorTickMark(_axisIndex, IntToTickMark(value));
                });

                RaisePropertyChanged(nameof(MajorTickMarks));
            }
        }
    }

    public int MinorTickMarks
    {
        get => TickMarkToInt(chartEditor()?.getAxisMinorTickMark(_axisIndex) ?? TickMark._out);
        set
        {
            if (value != MinorTickMarks)
            {
                changeChart(() =>
                {
                    chartEditor()?.setAxisMinorTickMark(_axisIndex, IntToTickMark(value));
                });

                RaisePropertyChanged(nameof(MinorTickMarks));
            }
        }
    }

    public bool AllowLogAxis
    {
        get
        {
            IChartEditor chartEditor = this.chartEditor();
            // True only for a value axis; with no editor the null comparison is false.
            return chartEditor?.getAxisInfo(_axisIndex)._type == EditorAxisInfo.Type.VALUE_AXIS;
        }
    }

    public bool IsLogAxis
    {
        get => chartEditor()?.isLogScale(_axisIndex) ?? false;
        set
        {
            if (value != IsLogAxis)
            {
                if (value == true)
                {
                    // When switching the log scale on, the base comes from LogBaseText, which
                    // reads "2" while the axis is not yet logarithmic.
                    double dBase = 2;
                    if (double.TryParse(LogBaseText, out dBase))
                    {
                        // A base that is not positive (NaN included, since the comparison fails)
                        // or is exactly 1 is replaced by 2: "1" or "-3" gives base 2, "10" gives
                        // base 10.
                        if (!(dBase > 0) || dBase == 1)
                            dBase = 2;
                        changeChart(() => { chartEditor()?.setLogBase(_axisIndex, dBase); });
                    }
                }
                else
                    changeChart(() => { chartEditor()?.removeLogScale(_axisIndex); });

                RaisePropertyChanged(nameof(IsLogAxis));
            }
        }
    }

    public string LogBaseText
    {
        // Shows the editor's base only while the axis is logarithmic; otherwise it shows the
        // default "2" that the IsLogAxis setter relies on.
        get => IsLogAxis ? chartEditor()?.getLogBase(_axisIndex).ToString() : "2";
        set
        {
            double dBase;
            if (value != LogBaseText)
            {
                if (double.TryParse(value, out dBase))
                {
                    // Text that does not parse, or parses to a base that is not positive or equals
                    // 1, leaves the chart unchanged.
                    if (dBase > 0 && dBase != 1)
                        changeChart(() => { chartEditor()?.setLogBase(_axisIndex, dBase); });
                }
                // Raised even when the text was rejected, so listeners re-read the getter and get
                // the stored base back.
                RaisePropertyChanged(nameof(LogBaseText));
            }
        }
    }

    public bool HasMajorGridLines
    {
        get => chartEditor()?.hasMajorGridlines(_axisIndex) ?? false;
        set
        {
            if (value != HasMajorGridLines)
            {
                changeChart(() =>
                {
                    chartEditor()?.setMajorGridlines(_axisIndex, value);
                });

                RaisePropertyChanged(nameof(HasMajorGridLines));
            }
        }
    }

    public bool HasMinorGridLines
    {
        get => chartEditor()?.hasMinorGridlines(_axisIndex) ?? false;
        set
        {
            if (value != HasMinorGridLines)
            {
                changeChart(() => { chartEditor()?.setMinorGridlines(_axisIndex, value); });
                RaisePropertyChanged(nameof(HasMinorGridLines));
            }
        }
    }
    #endregion

    #region Commands

    /// <summary>
    /// Each access to these properties builds a new DelegateCommand, and all of them are disabled
    /// while the document is in a long operation.
    /// </summary>
    public ICommand RemoveCommand => new DelegateCommand((arg) => { RemoveAxis(); }, (arg) => CommonCanExecute());

    public ICommand ToggleAxisCommand => new DelegateCommand((arg) => { ToggleAxis(); }, (arg) => CommonCanExecute());

    public ICommand ToggleMinorGridlinesCommand => new DelegateCommand((arg) => { ToggleMinorGridlines(); }, (arg) => CommonCanExecute());

    public ICommand ToggleMajorGridlinesCommand => new DelegateCommand((arg) => { ToggleMajorGridlines(); }, (arg) => CommonCanExecute());

    public ICommand RemoveAllGridlinesCommand => new DelegateCommand((arg) => { RemoveAllGridlines();}, (arg) => CommonCanExecute());

    #endregion

    #region Private Methods

    void RemoveAllGridlines()
    {
        // Both switches run in a single changeChart call, so they are committed together as one
        // change.
        changeChart(() => 
        {
            chartEditor()?.setMinorGridlines(_axisIndex, false);
            chartEditor()?.setMajorGridlines(_axisIndex, false); 
        });

        RaisePropertyChanged(nameof(HasMinorGridLines));
        RaisePropertyChanged(nameof(HasMajorGridLines));
    }

    void RemoveAxis()
    {
        changeChart(() => { chartEditor()?.setAxisDeleted(_axisIndex, true); });
        RaisePropertyChanged(nameof(IsDeleted));
    }

    void ToggleAxis()
    {
        // The current state is read inside the transaction and its negation written back; with no
        // selected chart the whole action does nothing.
        changeChart(() => { chartEditor()?.setAxisDeleted(_axisIndex, !(chartEditor()?.axisDeleted(_axisIndex) ?? false)); });
        RaisePropertyChanged(nameof(IsDeleted));
    }

    void ToggleMinorGridlines()
    {
        changeChart(() => { chartEditor()?.setMinorGridlines(_axisIndex, !(chartEditor()?.hasMinorGridlines(_axisIndex) ?? false)); });
        RaisePropertyChanged(nameof(HasMinorGridLines));
    }

    void ToggleMajorGridlines()
    {
        changeChart(() => { chartEditor()?.setMajorGridlines(_axisIndex, !(chartEditor()?.hasMajorGridlines(_axisIndex) ?? false)); });
        RaisePropertyChanged(nameof(HasMajorGridLines));
    }

    /// <summary>
    /// Maps to the combo positions _out 0, _in 1, cross 2 and none 3; any other value falls back to
    /// 0.
    /// </summary>
    int TickMarkToInt(TickMark tickMark)
    {
        switch (tickMark)
        {
            case TickMark._out:
                return 0;
            case TickMark._in:
                return 1;
            case TickMark.cross:
                return 2;
            case TickMark.none:
                return 3;
        }

        return 0;
    }

    /// <summary>
    /// Inverse of TickMarkToInt; anything outside 0 to 3 becomes _out, so 5 maps to _out and reads
    /// back as 0.
    /// </summary>
    TickMark IntToTickMark(int val)
    {
        switch (val)
        {
            case 0:
                return TickMark._out;
            case 1:
                return TickMark._in;
            case 2:
                return TickMark.cross;
            case 3:
                return TickMark.none;
        }

        return TickMark._out;
    }

 #endregion
}

/// <summary>
/// Holds the editor reference and panel state shared by chart formatting view models, plus the
/// transaction helper their setters go through.
/// </summary>
public class ChartBaseViewModel : INotifyPropertyChanged
{
    IChartEditor _chartEditor;
    bool _isExpanded;
    bool _hasChart;

    protected IChartEditor chartEditor()
    { 
        // With no editor the lifted ! gives null and ?? turns it into true, so null is returned
        // both when there is no editor and when no chart is selected.
        if (!_chartEditor?.hasChartSelection() ?? true)
            return null;
        return _chartEditor;
    }

    public event PropertyChangedEventHandler PropertyChanged;

    bool _isActive = true;
    // _isActive determines if the CollapsiblePanel is disabled/enabled
    
    public bool IsActive
    {
        get => _isActive;
        set
        {
            if (_isActive != value)
            {
                _isActive = value;
                RaisePropertyChanged(nameof(IsActive));
            }
        }
    }
    
    public bool IsExpanded
    {
        get => _isExpanded;
        set
        {
            if (_isExpanded != value)
            {
                _isExpanded = value;
                RaisePropertyChanged(nameof(IsExpanded));
            }
        }
    }

    public bool HasChart
    {
        get { return _hasChart; }
    }

    public ChartBaseViewModel(IChartEditor chartEditor, bool isExpanded = false)
    {
        _chartEditor = chartEditor;
        _isExpanded = isExpanded;
        // Captured once here and not refreshed later, so HasChart reflects the selection at
        // construction time.
        _hasChart = _chartEditor?.hasChartSelection() ?? false;
    }

    // if we are in cell edit mode, we want to cancel it without commiting
    protected void CancelTextEditing()
    {
        GlobalControlEvents.OnShapeEditorCancelEditing(this, EventArgs.Empty);
    }

    /// <summary>
    /// Uses the field directly rather than the selection-gated chartEditor(), so a transaction is
    /// opened whenever an editor exists, even if the action then finds no selection and does
    /// nothing.
    /// </summary>
    protected bool changeChart(Action action) 
    {
        if (_chartEditor != null)
        {
            // Pending text editing is cancelled and the element selection cleared before
            // beginChanges, so the edit starts with no half-finished text or selected chart
            // element.
            CancelTextEditing();
            _chartEditor.clearElementSelection();
            _chartEditor.beginChanges();
            action.Invoke();
            
            // Returns true only when the commit succeeds; after a failed commit the transaction is
            // cancelled if the editor still reports one open, and false is returned, as it is when
            // there is no editor.
            if (_chartEditor.commitChanges() == true)
                return true;

            else
            {
                if (_chartEditor.isPerformingChanges() == true)
                    _chartEditor.cancelChanges();
            }
        }

        return false;
    }

    protected void RaisePropertyChanged(string propertyName)
    {
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }

    protected void CommonCanExecute(object sender, CanExecuteRoutedEventArgs e)
    {
        // Both overloads apply the same rule: commands are disabled while the document view model
        // reports a long operation.
        e.CanExecute = !ViewModelsFactory.DocumentViewModel.IsInLongOperation;
    }

    protected bool CommonCanExecute()
    {
        return !ViewModelsFactory.DocumentViewModel.IsInLongOperation;
    }


    internal SerieFormula MakeFormula(string value)
    {
        // Null or empty text gives a default SerieFormula.
        if (string.IsNullOrEmpty(value))
            return new SerieFormula();

        // Text that is neither a valid range address nor a valid formula string is stored as a
        // literal; anything that passes either check becomes a formula.
        if (!new ExcelLibInterop.ExcelRange().IsValidAddress(value) && !ExcelLibInterop.ExcelLib.IsValidFormulaString(value))
            return SerieFormula.makeLiteral(value);

        return SerieFormula.makeFormula(value);
    }

    /// <summary>
    /// Reads CUSTOM when there is no editor.
    /// </summary>
    public InsertType CurrentChartType => _chartEditor?.getChartType() ?? InsertType.CUSTOM;

}
