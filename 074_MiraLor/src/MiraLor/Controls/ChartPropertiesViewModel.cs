/*
 * Builds the view model behind a chart's format panel. It lists the chart's selectable elements,
 * tracks which one is selected, and picks a type-specific sub-editor for that selection. The
 * constructor reads the selectable elements and the current selection from Implementer.Editor. If
 * the selection is not in that list, it builds a standalone entry for it. It then sets
 * CurrentEditor from the selected element's type. Changing the selection goes through
 * SelectChartElementCommand, which updates the shared index and id fields, tells the implementer,
 * and raises change notifications. Sub-editors receive this instance and edit through changeChart
 * and chartEditor. Two small helpers turn axis order and axis type into display strings.
 */
using MiraLor.Commands;
using MiraLor.Utils;
using OfficeSuite.Localization.Resources;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace MiraLor.Controls
{
    /// <summary>
    /// The selection state lives in three fields. One is an index into the element list; -1 means
    /// the selection is held in the standalone entry instead. The other two are the selected id and
    /// the standalone entry itself. Every getter checks the index against the list before using it.
    /// </summary>
    public class ChartPropertiesViewModel : ShapeSheetPropertiesViewModel<IChartElementEdit>
    {
        /// <summary>
        /// Shared by all instances and filled on first use by EnsureChartFormatStrings. It maps an
        /// element id type to its format-action caption.
        /// </summary>
        static Dictionary<DocumentLibrary.ChartElementId.SelectedChartElement, string> _chartFormatStrings = new Dictionary<DocumentLibrary.ChartElementId.SelectedChartElement, string>();
        private readonly IEditCommandFactory editCommandFactory;

        public ChartPropertiesViewModel(IChartElementEdit implementer, IEditCommandFactory editCommandFactory)
            : base(implementer)
        {
            this.editCommandFactory = editCommandFactory;
            // The list must exist before the selection lookup below, because the index it sets
            // points into this list.
            _chartElementsInfo = GetChartSelectableElements();

            // The editor is chosen from this id's type. It is read without checking
            // hasElementSelection, while the list lookup below uses the checked selectedId.
            DocumentLibrary.ChartElementId setSelectedElementId = implementer.Editor.getSelectedChartElementId();
            // Defaults to the first list entry, the chart area, when nothing below matches.
            _selectedChartElementsIndex = 0;
            _selectedChartElementId = null;

            DocumentLibrary.ChartElementId selectedId = implementer.Editor.hasElementSelection() ?
                    implementer.Editor.getSelectedChartElementId() : null;

            // The loop does not stop at the first match, so when several entries compare equal the
            // last one sets the index. A null selectedId matches only entries whose id is also
            // null.
            for (int i = 0; _chartElementsInfo != null && i < _chartElementsInfo.Count; i++)
            {
                if (equal(selectedId, _chartElementsInfo[i].ChartElementId))
                {
                    _selectedChartElementsIndex = i;
                    _selectedChartElementId = _chartElementsInfo[i].ChartElementId;
                }
            }

            // The chart has a selection that is not in the list. It is kept as a new id built from
            // its parts, with index -1, and a standalone entry is built from the editor's
            // information for it. The getters fall back to that entry whenever the index is out of
            // range.
            if (selectedId != null && _selectedChartElementId == null)
            {
                DocumentLibrary.ChartElementInformation chinfo = implementer.Editor.getChartElementInformation(selectedId);
                _selectedChartElementId = CreateCopy(selectedId);
                _selectedChartElementsIndex = -1;
                _chartElementInfo = GetChartSelectableElement(chinfo, selectedId);
            }

            // Only the legend, data label, series data labels, axis, error bars and trendline
            // types get an editor here. Every other type leaves CurrentEditor null, so IsSupported
            // reports false.
            DocumentLibrary.ChartElementId.SelectedChartElement elementType = setSelectedElementId.getType();
            switch (elementType)
            {
                case DocumentLibrary.ChartElementId.SelectedChartElement.Legend:
                    this.CurrentEditor = new LegendPropertiesViewModel(this);
                    break;
                case DocumentLibrary.ChartElementId.SelectedChartElement.DataLabel:
                    this.CurrentEditor = new DataLabelsPropertiesViewModel(this, setSelectedElementId);
                    break;
                case DocumentLibrary.ChartElementId.SelectedChartElement.SerieDataLabels:
                    this.CurrentEditor = new DataLabelsPropertiesViewModel(this, setSelectedElementId);
                    break;
                case DocumentLibrary.ChartElementId.SelectedChartElement.Axis:
                    DocumentLibrary.EditorAxisInfo axiInfo = implementer.Editor.getAxisInfo(setSelectedElementId.getIndex());
                    // Same lookup as the error-bar case below. When no information is found, the
                    // axis case ends without an editor.
                    DocumentLibrary.ChartElementInformation chElementInfo = ((_selectedChartElementsIndex >= 0) && _chartElementsInfo != null &&
                         (_selectedChartElementsIndex < _chartElementsInfo.Count)) ? _chartElementsInfo[_selectedChartElementsIndex].Information : _chartElementInfo?.Information;
                    if (chElementInfo == null)
                        break;
                    // The axis editor depends on the axis kind in the element information, not on
                    // the id.
                    switch (chElementInfo.getAxisType())
                    {
                        case DocumentLibrary.ChartElementInformation.AxisType.Value:
                            this.CurrentEditor = new ValueAxisPropertiesViewModel(this, chElementInfo);
                            break;
                        case DocumentLibrary.ChartElementInformation.AxisType.Date:
                            this.CurrentEditor = new DateAxisPropertiesViewModel(this, chElementInfo);
                            break;
                        case DocumentLibrary.ChartElementInformation.AxisType.Category:
                            // A category axis whose element is the category labels gets no editor.
                            // CurrentEditor stays null for it.
                            if (chElementInfo.getElementType() == DocumentLibrary.SelectableElementType.CategoryLabels)
                                break;
                            this.CurrentEditor = new CategoryAxisPropertiesViewModel(this, chElementInfo);
                            break;
                        case DocumentLibrary.ChartElementInformation.AxisType.Serie:
                            this.CurrentEditor = new DepthAxisPropertiesViewModel(this, chElementInfo);
                            break;
                    }
                    break;
                case DocumentLibrary.ChartElementId.SelectedChartElement.ErrorBars:
                    // Uses the list entry when the index is in range, otherwise the standalone
                    // entry built above; a null result leaves CurrentEditor unset.
                    DocumentLibrary.ChartElementInformation errInfo = ((_selectedChartElementsIndex >= 0) && _chartElementsInfo != null &&
                         (_selectedChartElementsIndex < _chartElementsInfo.Count)) ? _chartElementsInfo[_selectedChartElementsIndex].Information : _chartElementInfo?.Information;
                    if (errInfo != null)
                        this.CurrentEditor = new ErrorBarsPropertiesViewModel(this, errInfo);
                    break;
                case DocumentLibrary.ChartElementId.SelectedChartElement.Trendline:
                    this.CurrentEditor = new TrendlinePropertiesViewModel(this, setSelectedElementId);
                    break;
            }
        }

        /// <summary>
        /// Null when the editor returned no selectable elements. Otherwise entry 0 is the chart
        /// area and the rest follow in the editor's order.
        /// </summary>
        public List<ChartElementsInfo> ChartElements
        {
            get { return _chartElementsInfo; }
        }

        public bool IsSupported
        {
            get
            {
                // True only once some editor object has been assigned, by the constructor or
                // through the public setter.
                return CurrentEditor != null;
            }
        }

        public bool IsChartEx
        {
            get
            {
                // Reports false when there is no editor.
                return chartEditor()?.isSelectedChartEx() ?? false;
            }
        }

        public string FormatChartElementName
        {
            get
            {
                // Uses the list entry when the index is in range, then the standalone entry.
                // Otherwise it passes null, which yields the chart-area caption.
                if (_selectedChartElementsIndex >= 0 && _chartElementsInfo != null && _selectedChartElementsIndex < _chartElementsInfo.Count)
                {
                    return GetChartFormatElementString(_chartElementsInfo[_selectedChartElementsIndex].ChartElementId);
                }
                else if (_chartElementInfo != null)
                {
                    return GetChartFormatElementString(_chartElementInfo.ChartElementId);
                }
                return GetChartFormatElementString(null);
            }
        }

        public string SelectedChartElementsText
        {
            get 
            {
                // Same fallback order as FormatChartElementName: the list entry when the index is
                // valid, else the standalone entry.
                ChartElementsInfo chart = (_chartElementsInfo == null || _selectedChartElementsIndex < 0 || _selectedChartElementsIndex >= _chartElementsInfo.Count) ?
                    _chartElementInfo : _chartElementsInfo[_selectedChartElementsIndex];
                return chart.Name;
            }
        }

        public ChartElementsInfo SelectedChartElementsItem
        {
            get
            {
                // Returns null while the selection is held in the standalone entry (index -1) or
                // there is no list. A bound list then shows no selected item.
                if (_chartElementsInfo == null || _selectedChartElementsIndex < 0 || _selectedChartElementsIndex >= _chartElementsInfo.Count)
                    return null;

                return _chartElementsInfo[_selectedChartElementsIndex];
            }
            set
            {
                // The command runs only when the chosen entry's id differs from the current one,
                // compared with the null-aware equal. Choosing null or the same element does
                // nothing.
                if (value != null && !equal(value.ChartElementId, _selectedChartElementId)) 
                {
                    this.SelectChartElementCommand.Execute(value);
                }
                // Raised on every set, including when the command is skipped, so a binding that
                // pushed a value re-reads the current item.
                this.RaisePropertyChanged("SelectedChartElementsItem");
            }
        }

        /// <summary>
        /// Wired to SelectChartElementCommand through editCommandFactory. The index is reset to 0
        /// and the id to a fresh default id. The list is then searched by reference, not by id. An
        /// entry that is not one of the list's own objects therefore leaves index 0 with the
        /// default id, and that default id is what the implementer receives.
        /// </summary>
        [EditCommand(Name = "SelectChartElementCommand", Factory = "editCommandFactory")]
        void SelectChartElement(ChartElementsInfo value)
        {
            _selectedChartElementsIndex = 0;
            _selectedChartElementId = new DocumentLibrary.ChartElementId();
            if (_chartElementsInfo != null)
            {
                for (int i = 0; i < _chartElementsInfo.Count; i++)
                {
                    if (Object.ReferenceEquals(value, _chartElementsInfo[i]))
                    {
                        _selectedChartElementsIndex = i;
                        _selectedChartElementId = _chartElementsInfo[i].ChartElementId;
                        break;
                    }
                }
            }

            // Tells the shape-sheet implementer about the new selection. The three notifications
            // after it refresh the dependent bindings.
            Implementer.SelectChartElement(_selectedChartElementId);
            RaisePropertyChanged("SelectedChartElementsItem");
            RaisePropertyChanged("SelectedChartElementsText");
            RaisePropertyChanged("FormatChartElementName");
        }

        /// <summary>
        /// Null-aware id comparison. Two nulls are equal and one null is unequal; otherwise the
        /// result is the library's isEqual.
        /// </summary>
        private static bool equal(DocumentLibrary.ChartElementId id1, DocumentLibrary.ChartElementId id2)
        {
            return (id1 == null && id2 == null) ||
                (id1 != null && id2 != null && id1.isEqual(id2));
        }

        /// <summary>
        /// Returns null when the editor reports no selectable elements, and every reader treats a
        /// null list as "no list". Otherwise the list index of an editor element is its position in
        /// the vector plus one, because of the chart-area entry added first.
        /// </summary>
        private List<ChartElementsInfo> GetChartSelectableElements()
        {
            DocumentLibrary.SelectableElementsInformationVector elements =
                Implementer.Editor.getAllSelectableElementsInsideChart();
            if (elements == null) 
            {
                return null;
            }

            List<ChartElementsInfo> result = new List<ChartElementsInfo>();
            // The chart-area entry gets only a name and a format caption. It has no element
            // information, so element-specific lookups fall through to their null paths.
            ChartElementsInfo chInfo = new ChartElementsInfo();
            chInfo.Name = OfficeStrings.chart_item_Area;
            chInfo.FormatActionName = OfficeStrings.FormatChartArea;
            result.Add(chInfo);

            foreach(DocumentLibrary.ChartElementInformation chinfo in elements) 
            {
                result.Add(GetChartSelectableElement(chinfo, chinfo.getChartElementId()));
            }
            return result;
        }

        /// <summary>
        /// Fills the dictionary only while it is empty, so later calls cost one count check. It is
        /// keyed by the id's SelectedChartElement type, not by SelectableElementType.
        /// </summary>
        static void EnsureChartFormatStrings()
        {
            if (_chartFormatStrings.Count == 0)
            {
                _chartFormatStrings[DocumentLibrary.ChartElementId.SelectedChartElement.Serie] = OfficeStrings.FormatChartSeries;
                _chartFormatStrings[DocumentLibrary.ChartElementId.SelectedChartElement.SerieDataLabels] = OfficeStrings.FormatChartDataLabels;
                _chartFormatStrings[DocumentLibrary.ChartElementId.SelectedChartElement.ErrorBars] = OfficeStrings.FormatChartErrorBars;
                _chartFormatStrings[DocumentLibrary.ChartElementId.SelectedChartElement.Trendline] = OfficeStrings.FormatChartTrendline;
                _chartFormatStrings[DocumentLibrary.ChartElementId.SelectedChartElement.TrendlineEquation] = OfficeStrings.FormatChartTrendlineEquation;
                _chartFormatStrings[DocumentLibrary.ChartElementId.SelectedChartElement.Axis] = OfficeStrings.FormatChartAxis;
                _chartFormatStrings[DocumentLibrary.ChartElementId.SelectedChartElement.AxisTitle] = OfficeStrings.FormatChartAxisTitle;
                _chartFormatStrings[DocumentLibrary.ChartElementId.SelectedChartElement.MajorGridline] = OfficeStrings.FormatChartAxisMajorGridline;
                _chartFormatStrings[DocumentLibrary.ChartElementId.SelectedChartElement.MinorGridline] = OfficeStrings.FormatChartAxisMinorGridline;
                _chartFormatStrings[DocumentLibrary.ChartElementId.SelectedChartElement.DisplayUnitsLabel] = OfficeStrings.FormatChartDisplayUnits;
                _chartFormatStrings[DocumentLibrary.ChartElementId.SelectedChartElement.LeaderLines] = OfficeStrings.FormatChartLeaderLines;
                _chartFormatStrings[DocumentLibrary.ChartElementId.SelectedChartElement.LegendElement] = OfficeStrings.FormatChartLegendEntry;
                _chartFormatStrings[DocumentLibrary.ChartElementId.SelectedChartElement.DataPoint] = OfficeStrings.FormatChartDataPoint;
                _chartFormatStrings[DocumentLibrary.ChartElementId.SelectedChartElement.DataLabel] = OfficeStrings.FormatChartDataLabel;
                // Invalid ids map to the generic format-shape caption rather than a chart-specific
                // one.
                _chartFormatStrings[DocumentLibrary.ChartElementId.SelectedChartElement.Invalid] = OfficeStrings.miFormatShapeSideBar;
                _chartFormatStrings[DocumentLibrary.ChartElementId.SelectedChartElement.Title] = OfficeStrings.FormatChartTitle;
                _chartFormatStrings[DocumentLibrary.ChartElementId.SelectedChartElement.Legend] = OfficeStrings.FormatChartLegend;
                _chartFormatStrings[DocumentLibrary.ChartElementId.SelectedChartElement.PlotArea] = OfficeStrings.FormatChartPlotArea;
                _chartFormatStrings[DocumentLibrary.ChartElementId.SelectedChartElement.BackWall] = OfficeStrings.FormatChartBackWall;
                _chartFormatStrings[DocumentLibrary.ChartElementId.SelectedChartElement.SideWall] = OfficeStrings.FormatChartSideWall;
                _chartFormatStrings[DocumentLibrary.ChartElementId.SelectedChartElement.Floor] = OfficeStrings.FormatChartFloor;
                _chartFormatStrings[DocumentLibrary.ChartElementId.SelectedChartElement.SerieLines] = OfficeStrings.FormatChartSeriesLine;
                _chartFormatStrings[DocumentLibrary.ChartElementId.SelectedChartElement.HiLowLines] = OfficeStrings.FormatChartHiLowLines;
                _chartFormatStrings[DocumentLibrary.ChartElementId.SelectedChartElement.UpBarElement] = OfficeStrings.FormatChartUpBars;
                _chartFormatStrings[DocumentLibrary.ChartElementId.SelectedChartElement.DownBarElement] = OfficeStrings.FormatChartDownBars;
                _chartFormatStrings[DocumentLibrary.ChartElementId.SelectedChartElement.DropLines] = OfficeStrings.FormatChartDropLines;
                _chartFormatStrings[DocumentLibrary.ChartElementId.SelectedChartElement.DataTable] = OfficeStrings.FormatChartDataTable;
            }
        }

        /// <summary>
        /// A null id, or an id type with no table entry, yields the chart-area caption. For
        /// example, an id of type Legend returns FormatChartLegend.
        /// </summary>
        public static string GetChartFormatElementString(DocumentLibrary.ChartElementId id) 
        {
            if (id != null)
            {
                EnsureChartFormatStrings();
                if (_chartFormatStrings.ContainsKey(id.getType()))
                {
                    return _chartFormatStrings[id.getType()];
                }
            }
            return OfficeStrings.FormatChartArea;
        }

        /// <summary>
        /// Builds one list entry. The element information and the id are stored as given. Name
        /// comes either from the series or axis naming helpers or from a fixed string, and
        /// FormatActionName from the matching caption.
        /// </summary>
        private ChartElementsInfo GetChartSelectableElement(DocumentLibrary.ChartElementInformation chinfo,
            DocumentLibrary.ChartElementId id)
        {
            ChartElementsInfo chInfo = new ChartElementsInfo();
            chInfo.Information = chinfo;
            chInfo.ChartElementId = id;
            switch (chinfo.getElementType())
            {
                case DocumentLibrary.SelectableElementType.Serie:
                    chInfo.GetSerieName(OfficeStrings.chart_item_Serie, Implementer.Editor, chinfo.getSerieIndex());
                    chInfo.FormatActionName = OfficeStrings.FormatChartSeries;
                    break;
                case DocumentLibrary.SelectableElementType.SerieDataLabels:
                    chInfo.GetSerieName(OfficeStrings.chart_item_SerieDataLabels, Implementer.Editor, chinfo.getSerieIndex());
                    chInfo.FormatActionName = OfficeStrings.FormatChartDataLabels;
                    break;
                case DocumentLibrary.SelectableElementType.ErrorBars:
                    // The extra argument marks the error-bar direction: X when isXErrorBar, else Y
                    // when isYErrorBar, else an empty string.
                    chInfo.GetSerieName(OfficeStrings.chart_item_ErrorBars, Implementer.Editor, chinfo.getSerieIndex(), chinfo.isXErrorBar() ? "X" : (chinfo.isYErrorBar()) ? "Y" : "");
                    chInfo.FormatActionName = OfficeStrings.FormatChartErrorBars;
                    break;
                case DocumentLibrary.SelectableElementType.Trendline:
                    // Trendline indices are shown one-based, so the trendline at index 0 is
                    // labelled 1.
                    chInfo.GetSerieName(OfficeStrings.chart_item_Trendline, Implementer.Editor, chinfo.getSerieIndex(), chinfo.getTrendlineIndex() + 1);
                    chInfo.FormatActionName = OfficeStrings.FormatChartTrendline;
                    break;
                case DocumentLibrary.SelectableElementType.TrendlineEquation:
                    chInfo.GetSerieName(OfficeStrings.chart_item_TrendlineEquation, Implementer.Editor, chinfo.getSerieIndex(), chinfo.getTrendlineIndex() + 1);
                    chInfo.FormatActionName = OfficeStrings.FormatChartTrendlineEquation;
                    break;
                case DocumentLibrary.SelectableElementType.Axis:
                    chInfo.GetAxisName(OfficeStrings.chart_item_Axis, chinfo);
                    chInfo.FormatActionName = OfficeStrings.FormatChartAxis;
                    break;
                case DocumentLibrary.SelectableElementType.AxisTitle:
                    chInfo.GetAxisName(OfficeStrings.chart_item_AxisTitle, chinfo);
                    chInfo.FormatActionName = OfficeStrings.FormatChartAxisTitle;
                    break;
                case DocumentLibrary.SelectableElementType.MajorGridline:
                    chInfo.GetAxisName(OfficeStrings.chart_item_MajorGridline, chinfo);
                    chInfo.FormatActionName = OfficeStrings.FormatChartAxisMajorGridline;
                    break;
                case DocumentLibrary.SelectableElementType.MinorGridline:
                    chInfo.GetAxisName(OfficeStrings.chart_item_MinorGridline, chinfo);
                    chInfo.FormatActionName = OfficeStrings.FormatChartAxisMinorGridline;
                    break;
                case DocumentLibrary.SelectableElementType.DisplayUnitsLabel:
                    chInfo.GetAxisName(OfficeStrings.chart_item_DisplayUnitsLabel, chinfo);
                    chInfo.FormatActionName = OfficeStrings.FormatChartDisplayUnits;
                    break;
                case DocumentLibrary.SelectableElementType.LeaderLines:
                    chInfo.GetSerieName(OfficeStrings.chart_item_LeaderLines, Implementer.Editor, chinfo.getSerieIndex());
                    chInfo.FormatActionName = OfficeStrings.FormatChartLeaderLines;
                    break;
                case DocumentLibrary.SelectableElementType.SerieLegendEntry:
                    chInfo.GetSerieName(OfficeStrings.chart_item_SerieLegendEntry, Implementer.Editor, chinfo.getSerieIndex());
                    chInfo.FormatActionName = OfficeStrings.FormatChartLegendEntry;
                    break;
                case DocumentLibrary.SelectableElementType.TrendlineLegendEntry:
                    chInfo.GetSerieName(OfficeStrings.chart_item_TrendlineLegendEntry, Implementer.Editor, chinfo.getSerieIndex(), chinfo.getTrendlineIndex() + 1);
                    chInfo.FormatActionName = OfficeStrings.FormatChartTrendlineLegendEntry;
                    break;
                case DocumentLibrary.SelectableElementType.DataPoint:
                    // A data point is labelled by its category display name when that name is not
                    // empty. Otherwise it gets its one-based point index, so point 2 with no
                    // category name shows 3.
                    string categoryName = Implementer.Editor.getCategoryDisplayName(chinfo.getSerieIndex(), chinfo.getDataPointIndex());
                    if (string.IsNullOrEmpty(categoryName))
                    {
                        chInfo.GetSerieName(OfficeStrings.chart_item_DataPoint, Implementer.Editor, chinfo.getSerieIndex(), chinfo.getDataPointIndex() + 1);
                    }
                    else
                    {
                        chInfo.GetSerieName(OfficeStrings.chart_item_DataPoint, Implementer.Editor, chinfo.getSerieIndex(), categoryName);
                    }

                    chInfo.FormatActionName = OfficeStrings.FormatChartDataPoint;
                    break;
                case DocumentLibrary.SelectableElementType.DataLabel:
                    string label = Implementer.Editor.getCategoryDisplayName(chinfo.getSerieIndex(), chinfo.getDataPointIndex());
                    if (string.IsNullOrEmpty(label))
                    {
                        chInfo.GetSerieName(OfficeStrings.chart_item_DataLabel, Implementer.Editor, chinfo.getSerieIndex(), chinfo.getDataPointIndex() + 1);
                    }
                    else
                    {
                        chInfo.GetSerieName(OfficeStrings.chart_item_DataLabel, Implementer.Editor, chinfo.getSerieIndex(), label);
                    }

                    chInfo.FormatActionName = OfficeStrings.FormatChartDataLabel;
                    break;
                case DocumentLibrary.SelectableElementType.ChartTitle:
                    chInfo.Name = OfficeStrings.chart_item_ChartTitle;
                    chInfo.FormatActionName = OfficeStrings.FormatChartTitle;
                    break;
                case DocumentLibrary.SelectableElementType.Legend:
                    chInfo.Name = OfficeStrings.chart_item_Legend;
                    chInfo.FormatActionName = OfficeStrings.FormatChartLegend;
                    break;
                case DocumentLibrary.SelectableElementType.PlotArea:
                    chInfo.Name = OfficeStrings.chart_item_PlotArea;
                    chInfo.FormatActionName = OfficeStrings.FormatChartPlotArea;
                    break;
                case DocumentLibrary.SelectableElementType.BackWall:
                    chInfo.Name = OfficeStrings.chart_item_BackWall;
                    chInfo.FormatActionName = OfficeStrings.FormatChartBackWall;
                    break;
                case DocumentLibrary.SelectableElementType.SideWall:
                    chInfo.Name = OfficeStrings.chart_item_SideWall;
                    chInfo.FormatActionName = OfficeStrings.FormatChartSideWall;
                    break;
                case DocumentLibrary.SelectableElementType.Floor:
                    chInfo.Name = OfficeStrings.chart_item_Floor;
                    chInfo.FormatActionName = OfficeStrings.FormatChartFloor;
                    break;
                case DocumentLibrary.SelectableElementType.SerieLines:
                    chInfo.Name = OfficeStrings.chart_item_SerieLines;
                    chInfo.FormatActionName = OfficeStrings.FormatChartSeriesLine;
                    break;
                case DocumentLibrary.SelectableElementType.HiLowLines:
                    chInfo.Name = OfficeStrings.chart_item_HiLowLines;
                    chInfo.FormatActionName = OfficeStrings.FormatChartHiLowLines;
                    break;
                case DocumentLibrary.SelectableElementType.UpBars:
                    chInfo.Name = OfficeStrings.chart_item_UpBars;
                    chInfo.FormatActionName = OfficeStrings.FormatChartUpBars;
                    break;
                case DocumentLibrary.SelectableElementType.DownBars:
                    chInfo.Name = OfficeStrings.chart_item_DownBars;
                    chInfo.FormatActionName = OfficeStrings.FormatChartDownBars;
                    break;
                case DocumentLibrary.SelectableElementType.DropLines:
                    chInfo.Name = OfficeStrings.chart_item_DropLines;
                    chInfo.FormatActionName = OfficeStrings.FormatChartDropLines;
                    break;
                case DocumentLibrary.SelectableElementType.DataTable:
                    chInfo.Name = OfficeStrings.chart_item_DataTable;
                    chInfo.FormatActionName = OfficeStrings.FormatChartDataTable;
                    break;
                case DocumentLibrary.SelectableElementType.CategoryLabels:
                    chInfo.Name = OfficeStrings.chart_item_CategoryLabels;
                    chInfo.FormatActionName = OfficeStrings.FormatChartCategoryLabels;
                    break;
                default: break;
            }
            // If no case set a name, the element-type enum name is shown instead. Its format
            // caption then falls back to the generic format-shape string.
            if (chInfo.Name == null)
            {
                chInfo.Name = chinfo.getElementType().ToString();
                chInfo.FormatActionName = OfficeStrings.miFormatShapeSideBar;
            }
            return chInfo;
        }

        /// <summary>
        /// Builds a new id from the type, index and secondary index of the given one.
        /// </summary>
        private DocumentLibrary.ChartElementId CreateCopy(DocumentLibrary.ChartElementId id)
        {
            return new DocumentLibrary.ChartElementId(id.getType(), id.getIndex(), id.getSecondaryIndex());
        }

        /// <summary>
        /// Null when the editor reports no selectable elements. Every access checks this first.
        /// </summary>
        List<ChartElementsInfo> _chartElementsInfo;
        /// <summary>
        /// Set only when the selection is not found in the list. It is read only while the index is
        /// out of range.
        /// </summary>
        ChartElementsInfo _chartElementInfo;

        /// <summary>
        /// -1 means "not in the list". Valid values run from 0 to the list count minus 1.
        /// </summary>
        int _selectedChartElementsIndex = -1;
        DocumentLibrary.ChartElementId _selectedChartElementId = new DocumentLibrary.ChartElementId();
        /// <summary>
        /// Holds the type-specific sub-view-model chosen in the constructor, built with this
        /// instance as its owner. Null means the selection has no editor.
        /// </summary>
        public object CurrentEditor 
        {
            get; set;
        }

        /// <summary>
        /// Backing field for the lazily created command.
        /// </summary>
        System.Windows.Input.ICommand __selectChartElementCommand;

        /// <summary>
        /// The action is wrapped in ChangeShape and runs only while an editor is present; otherwise
        /// the callback returns false. When the result is true and commit is true, CommitChange
        /// follows. Passing false leaves the commit to the caller, for example to group several
        /// edits.
        /// </summary>
        internal bool changeChart(Action action, bool commit = true)
        {
            bool changed = ChangeShape(() =>
            {
                if (Implementer?.Editor != null) 
                {
                    action();
                    return true;
                }

                return false;
            });
            if (changed && commit)
            {
                CommitChange();
            }
            return changed;
        }

        /// <summary>
        /// Gives sub-editors direct access to the chart editor. IsChartEx reads through this too.
        /// </summary>
        internal DocumentLibrary.IChartEditor chartEditor()
        {
            return Implementer.Editor;
        }

        /// <summary>
        /// Passes null to the implementer, unlike SelectChartElement, which passes a default id
        /// when it finds no match.
        /// </summary>
        internal void ClearElementSelection()
        {
            Implementer.SelectChartElement(null);
        }

        public System.Windows.Input.ICommand SelectChartElementCommand
        {
            get
            {
                // Created once on first access by wrapping SelectChartElement in a typed command
                // passed through editCommandFactory. Later reads return the same instance.
                return __selectChartElementCommand ?? (__selectChartElementCommand =
                    this.editCommandFactory.Create(new TypedDelegateCommand<ChartElementsInfo>(this.SelectChartElement)));
            }
        }
    }

    /// <summary>
    /// Turns an axis order into a qualifier for axis names.
    /// </summary>
    class AxisOrderName
    {
        public static string GetName(DocumentLibrary.ChartElementInformation.AxisOrder orientation, bool getPrimary = false)
        {
            switch (orientation)
            {
                // A primary axis gets a qualifier only when getPrimary is true; by default it gets
                // an empty string. Secondary axes always get one.
                case DocumentLibrary.ChartElementInformation.AxisOrder.Primary: return (getPrimary) ? OfficeStrings.chart_primary_axis : string.Empty;
                case DocumentLibrary.ChartElementInformation.AxisOrder.Secondary: return OfficeStrings.chart_secondary_axis;
                default:
                    return string.Empty;
            }
        }
    }

    /// <summary>
    /// Turns an axis type into its display name.
    /// </summary>
    class AxisTypeName
    {
        public static string GetName(DocumentLibrary.ChartElementInformation.AxisType orientation)
        {
            switch (orientation)
            {
                case DocumentLibrary.ChartElementInformation.AxisType.Value: return OfficeStrings.chart_value_axis;
                case DocumentLibrary.ChartElementInformation.AxisType.Date: return OfficeStrings.chart_date_axis;
                case DocumentLibrary.ChartElementInformation.AxisType.Category: return OfficeStrings.chart_category_axis;
                case DocumentLibrary.ChartElementInformation.AxisType.Serie: return OfficeStrings.chart_serie_axis;
                // Invalid and any unlisted type give an empty string, so no type word is added.
                case DocumentLibrary.ChartElementInformation.AxisType.Invalid: return string.Empty;
                default:
                    return string.Empty;
            }
        }
    }
}
